/*
 * Drives the dialog that lists a channel's scheduled tasks and lets the user add, edit and delete
 * them. The IChannelScheduledTaskSettings store holds the tasks themselves. ScheduledTasks mirrors
 * them as ScheduledTaskVm objects, and every change is applied to the store first and then to the
 * list. Adding and editing go through the schedule wizard, and a null result from the wizard means
 * nothing changes. Edit and delete come from context menu items, and their handlers act on
 * SelectedScheduledTask, not on the row the menu was opened from.
 */
using Gardalor.Action_;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Configurator.TabAutomation.TabSchedule
{
	/// <summary>
	/// The view is resolved from the ViewAttribute. OK/Cancel handling and the dialog title come
	/// from the base class.
	/// </summary>
	[ViewAttribute(typeof(ScheduledTaskSettingsView))]
	internal class ScheduledTaskSettingsVm : ViewModelWithOkCancelOptions
	{
		private readonly IChannelScheduledTaskSettings _scheduledTaskSettings;
		private readonly IScheduleWizardProvider _scheduleWizardProvider;
		private readonly IServerActionTypeProvider _serverActionTypeProvider;
		private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
		private readonly Gardalor.IPluginClientToolSet _pluginClientToolSet;
		private readonly IUserInteractiveService _userInteractiveService;
		private readonly Gardalor.Config.SecChannel _secChannel;

		public ICommand AddScheduledTaskCommand { get; }

		public ObservableCollection<ScheduledTaskVm> ScheduledTasks
		{
			get
			{
				return NotifyPropertyGet(() => ScheduledTasks);
			}
			private set
			{
				NotifyPropertySet(() => ScheduledTasks, value);
			}
		}

		public ScheduledTaskVm SelectedScheduledTask
		{
			get
			{
				return NotifyPropertyGet(() => SelectedScheduledTask);
			}
			set
			{
				NotifyPropertySet(() => SelectedScheduledTask, value);
			}
		}

		public string SuggestionMessageWhenReplacingTasks
		{
			get
			{
				return NotifyPropertyGet(() => SuggestionMessageWhenReplacingTasks);
			}
			set
			{
				NotifyPropertySet(() => SuggestionMessageWhenReplacingTasks, value);
			}
		}

		public bool CanModifyTasks
		{
			get
			{
				return NotifyPropertyGet(() => CanModifyTasks);
			}
			private set
			{
				NotifyPropertySet(() => CanModifyTasks, value);
			}
		}

		/// <summary>
		/// canModifyTasks is copied into every task row so the view can limit editing.
		/// </summary>
		public ScheduledTaskSettingsVm(Configurator.TabCameras.CommonConfigLogic.IChannelScheduledTaskSettings scheduledTaskSettings, 
			IScheduleWizardProvider scheduleWizardProvider, 
			IServerActionTypeProvider serverActionTypeProvider, 
			IActionSettingsControlFactory actionSettingsControlFactory,
			Gardalor.Config.SecChannel secChannel,
			Gardalor.IPluginClientToolSet pluginClientToolSet, 
			bool canModifyTasks, 
			IUserInteractiveService userInteractiveService)
			: base(Strings.Configurator.MainMenu.AddingTasks)
		{
			_scheduledTaskSettings = scheduledTaskSettings;
			_scheduleWizardProvider = scheduleWizardProvider;
			_serverActionTypeProvider = serverActionTypeProvider;
			_actionSettingsControlFactory = actionSettingsControlFactory;
			_pluginClientToolSet = pluginClientToolSet;
			_userInteractiveService = userInteractiveService;
			_secChannel = secChannel;
			CanModifyTasks = canModifyTasks;

			AddScheduledTaskCommand = new RelayCommand(AddScheduledTask);
			var contextMenuItems = GetContextMenuItems();
			// All initially loaded rows share one context menu collection. Rows added later each
			// get their own collection.
			var scheduledTasks = _scheduledTaskSettings.ScheduledTasks.Select(st => new ScheduledTaskVm(st, _serverActionTypeProvider, contextMenuItems, CanModifyTasks)).ToList();
			ScheduledTasks = new ObservableCollection<ScheduledTaskVm>(scheduledTasks);
			// Selects the first task, or null when the channel has none.
			SelectedScheduledTask = ScheduledTasks.FirstOrDefault();
		}

		private void AddScheduledTask(object o)
		{
			// Passing null as the initial task makes the wizard start a new task.
			var scheduledTask = 
				_scheduleWizardProvider.CreateScheduledTask(
					_scheduledTaskSettings.SecChannelId, null, _actionSettingsControlFactory, _secChannel, _pluginClientToolSet);
			if (scheduledTask == null)
			{
				return;
			}

			// The task is stored first. Its row is then appended and selected.
			_scheduledTaskSettings.AddScheduleTask(scheduledTask);

			var contextMenuItems = GetContextMenuItems();
			var scheduledTaskVm = new ScheduledTaskVm(scheduledTask, _serverActionTypeProvider, contextMenuItems, CanModifyTasks);
			ScheduledTasks.Add(scheduledTaskVm);
			SelectedScheduledTask = scheduledTaskVm;
		}

		private void OnEditContextMenuActionExecuted(ContextMenuAction contextMenuAction)
		{
			// The wizard starts from the selected task's current data.
			var scheduledTask =
				_scheduleWizardProvider.CreateScheduledTask(
					_scheduledTaskSettings.SecChannelId, SelectedScheduledTask.ScheduledTask, _actionSettingsControlFactory, _secChannel, _pluginClientToolSet);
			if (scheduledTask == null)
			{
				return;
			}

			// Swaps the old task object for the new one in the store, then refreshes the existing
			// row in place so its position and selection stay the same.
			_scheduledTaskSettings.ReplaceScheduleTask(SelectedScheduledTask.ScheduledTask, scheduledTask);
			SelectedScheduledTask.FillProperties(scheduledTask);
		}

		private void OnDeleteContextMenuActionExecuted(ContextMenuAction contextMenuAction)
		{
			// The user is asked to confirm before the selection is checked. A refusal ends the
			// operation with no changes.
			if (!_userInteractiveService.CanDeleteElement())
			{
				return;
			}

			if (SelectedScheduledTask == null)
			{
				return;
			}

			// The index is captured before removal so that a neighbouring row can be selected
			// afterwards.
			var removeElementIndex = ScheduledTasks.IndexOf(SelectedScheduledTask);

			_scheduledTaskSettings.RemoveScheduleTask(SelectedScheduledTask.ScheduledTask);
			ScheduledTasks.Remove(SelectedScheduledTask);

			if (ScheduledTasks.Any())
			{
				// Selects the row that moved into the removed slot, or the last row when the
				// removed one was last. For example, with three rows, deleting index 1 selects the
				// former third row, and deleting index 2 gives a count of 2, which is not greater
				// than 2, so Last() is used.
				SelectedScheduledTask = ScheduledTasks.Count > removeElementIndex ? ScheduledTasks[removeElementIndex] : ScheduledTasks.Last();
			}
		}

		/// <summary>
		/// Each call builds new Edit and Delete items whose ActionExecuted events are wired to this
		/// view model's handlers.
		/// </summary>
		private ObservableCollection<ContextMenuItem> GetContextMenuItems()
		{
			var result = new ObservableCollection<ContextMenuItem>();

			var editItem = ContextMenuItem.CreateContextMenuItem(Strings.Configurator.ScheduledTasksControl.EditTask, ContextMenuAction.Edit);
			editItem.ActionExecuted += OnEditContextMenuActionExecuted;
			result.Add(editItem);

			var deleteItem = ContextMenuItem.CreateContextMenuItem(Strings.Configurator.ScheduledTasksControl.DeleteTask, ContextMenuAction.Delete);
			deleteItem.ActionExecuted += OnDeleteContextMenuActionExecuted;
			result.Add(deleteItem);

			return result;
		}
	}
}
