/*
 * Presents one scheduled task as a list row: its name, description, a schedule view model matched
 * to the task's concrete schedule type, and numbered action view models. FillProperties builds all
 * of these from a task. The constructor calls it, and ScheduledTaskSettingsVm calls it again after
 * an edit to refresh the row in place.
 */
using Configurator.Common;
using Configurator.TabAutomation.TabSchedule.Action;
using Configurator.TabAutomation.TabSchedule.Schedule;
using GUISDK;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Configurator.TabAutomation.TabSchedule
{
	internal class ScheduledTaskVm : BaseViewModel
	{
		private readonly IServerActionTypeProvider _serverActionTypeProvider;

		public Gardalor.Schedule.ScheduledTask ScheduledTask { get; set; }

		/// <summary>
		/// Set by the owner and possibly shared with other rows.
		/// </summary>
		public ObservableCollection<ContextMenuItem> ContextMenuItems { get; set; }

		public string TaskName
		{
			get
			{
				return NotifyPropertyGet(() => TaskName);
			}
			set
			{
				NotifyPropertySet(() => TaskName, value);
			}
		}

		public string TaskDescription
		{
			get
			{
				return NotifyPropertyGet(() => TaskDescription);
			}
			set
			{
				NotifyPropertySet(() => TaskDescription, value);
			}
		}

		public BaseScheduleVm ScheduleVm
		{
			get
			{
				return NotifyPropertyGet(() => ScheduleVm);
			}
			set
			{
				NotifyPropertySet(() => ScheduleVm, value);
			}
		}

		public List<ActionVm> Actions
		{
			get
			{
				return NotifyPropertyGet(() => Actions);
			}
			set
			{
				NotifyPropertySet(() => Actions, value);
			}
		}

		public bool CanModify
		{
			get
			{
				return NotifyPropertyGet(() => CanModify);
			}
			private set
			{
				NotifyPropertySet(() => CanModify, value);
			}
		}

		public ScheduledTaskVm(Gardalor.Schedule.ScheduledTask task, IServerActionTypeProvider serverActionTypeProvider, ObservableCollection<ContextMenuItem> contextMenuItems, bool canModify)
		{
			_serverActionTypeProvider = serverActionTypeProvider;
			ContextMenuItems = contextMenuItems;
			CanModify = canModify;

			FillProperties(task);
		}

		/// <summary>
		/// Replaces the underlying task and rebuilds every derived property, including the action
		/// list and its numbering.
		/// </summary>
		public void FillProperties(Gardalor.Schedule.ScheduledTask task)
		{
			ScheduledTask = task;

			TaskName = task.TaskName;
			// A null or empty description is shown as the localized "no description" text.
			TaskDescription = string.IsNullOrEmpty(task.TaskDescription) ?
													Strings.Configurator.ScheduledTasksControl.NoDescription : task.TaskDescription;

			ScheduleVm = GetScheduleVmByTask(task);
			Actions = GetActionsByTask(task);
			SetIndexesActionVm();
		}

		/// <summary>
		/// The type tests run in order. A task that matches none of the first four types becomes a
		/// ByIntervalScheduleVm.
		/// </summary>
		private BaseScheduleVm GetScheduleVmByTask(Gardalor.Schedule.ScheduledTask task)
		{
			var onceOnlyTask = task as Gardalor.Schedule.ScheduledOnceOnlyTask;
			if (onceOnlyTask != null)
			{
				return new OnceOnlyScheduleVm(onceOnlyTask);
			}

			var everyDayTask = task as Gardalor.Schedule.ScheduledEveryDayTask;
			if (everyDayTask != null)
			{
				return new EveryDayScheduleVm(everyDayTask);
			}

			var everyWeekTask = task as Gardalor.Schedule.ScheduledEveryWeekTask;
			if (everyWeekTask != null)
			{
				return new EveryWeekScheduleVm(everyWeekTask);
			}

			var everyMonthTask = task as Gardalor.Schedule.ScheduledEveryMonthTask;
			if (everyMonthTask != null)
			{
				return new EveryMonthScheduleVm(everyMonthTask);
			}

			return new ByIntervalScheduleVm(task as Gardalor.Schedule.ScheduledByIntervalTask);
		}

		private List<ActionVm> GetActionsByTask(Gardalor.Schedule.ScheduledTask task)
		{
			var result = task.Actions.Select(action =>
			{
				// The display name is looked up by the GUID of the action's runtime type in the
				// provider's ServerActionTypes map.
				var name = _serverActionTypeProvider.ServerActionTypes[action.GetType().GUID].Name;
				var actionVm = new ActionVm(action, name);
				return actionVm;
			})
			.ToList();

			return result;
		}

		private void SetIndexesActionVm()
		{
			// Numbering starts at 1 in list order. For example, three actions get 1, 2 and 3.
			var indexAction = 1;
			foreach (var element in Actions)
			{
				element.IndexActionInCollection = indexAction;
				indexAction++;
			}
		}
	}
}
