/*
 * Keeps a per-group list of scheduled tasks in step with a set of shared tasks. Each shared task
 * added here gets a copy with a new id, and that copy goes into the list. A dictionary keyed by
 * the shared task's id finds the copy again, so Remove and Replace need only the shared task.
 * Remove and Replace use the Dictionary indexer, so a task that was never added throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using Gardalor.Schedule;

namespace Configurator.TabCamerasForSecObject.ScheduledTasks
{
	/// <summary>
	/// Преобразователь задач Scheduler. Превращает "глобальные" задачи, которые распространяются на несколько камер, в
	/// соответствующие задачи для каждой из камер этой группы.
	/// </summary>
	internal class ChannelsTaskMap
	{
		/// <summary>
		/// Owned by the caller: copies are added to, removed from and replaced in this very list.
		/// </summary>
		private readonly List<ScheduledTask> _scheduledTasks;
		private readonly Dictionary<Guid, ScheduledTask> _scheduledTaskMaps;

		public ChannelsTaskMap(List<ScheduledTask> scheduledTasks)
		{
			_scheduledTasks = scheduledTasks;
			_scheduledTaskMaps = new Dictionary<Guid, ScheduledTask>();
		}

		public void Add(ScheduledTask scheduledTask)
		{
			ScheduledTask copyedScheduledTask = scheduledTask.GetCopyWithNewId();
			_scheduledTasks.Add(copyedScheduledTask);
			// Dictionary.Add throws ArgumentException if a task with the same id was already
			// added.
			_scheduledTaskMaps.Add(scheduledTask.Id, copyedScheduledTask);
		}

		public void Remove(ScheduledTask scheduledTask)
		{
			ScheduledTask scheduledTaskCopyed = _scheduledTaskMaps[scheduledTask.Id];
			_scheduledTasks.Remove(scheduledTaskCopyed);
			_scheduledTaskMaps.Remove(scheduledTask.Id);
		}

		public void Replace(ScheduledTask oldScheduledTask, ScheduledTask newScheduledTask)
		{
			ScheduledTask scheduledTaskCopyed = _scheduledTaskMaps[oldScheduledTask.Id];
			// The new copy takes the old copy's place in the list, so the task keeps its position.
			// The map entry is then stored under the new task's id.
			ScheduledTask newScheduledTaskCopyed = newScheduledTask.GetCopyWithNewId();
			int index = _scheduledTasks.IndexOf(scheduledTaskCopyed);
			_scheduledTasks[index] = newScheduledTaskCopyed;
			_scheduledTaskMaps[newScheduledTask.Id] = newScheduledTaskCopyed;
		}
	}
}
