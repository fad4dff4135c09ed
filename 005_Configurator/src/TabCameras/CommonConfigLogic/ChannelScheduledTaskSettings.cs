/*
 * Edits the scheduled-task list of one channel. The constructor keeps a reference to the channel's
 * SheduledTasksList together with the channel's id, so add, replace and remove act directly on the
 * channel's own list. ChannelsCount is fixed at 1 here.
 */
namespace Configurator.TabCameras.CommonConfigLogic
{
    using System;
    using System.Collections.Generic;

    using Gardalor.Config;
    using Gardalor.Schedule;

    internal class ChannelScheduledTaskSettings : IChannelScheduledTaskSettings
    {
        private readonly List<ScheduledTask> _scheduledTasks;

        public ChannelScheduledTaskSettings(SecChannel secChannel)
        {
            this._scheduledTasks = secChannel.SheduledTasksList;
            this.SecChannelId = secChannel.Id;
            this.ChannelsCount = 1;
        }

        public Guid SecChannelId { get; }

        public int ChannelsCount { get; }

        public IEnumerable<ScheduledTask> ScheduledTasks
        {
            get
            {
                return this._scheduledTasks;
            }
        }

        public void AddScheduleTask(ScheduledTask scheduledTask)
        {
            this._scheduledTasks.Add(scheduledTask);
        }

        public void ReplaceScheduleTask(ScheduledTask oldScheduledTask, ScheduledTask newScheduledTask)
        {
            // oldScheduledTask must be in the list: IndexOf uses equality and returns -1 when the
            // task is absent, and assigning at index -1 throws ArgumentOutOfRangeException. Only
            // the first equal entry is replaced.
            int index = this._scheduledTasks.IndexOf(oldScheduledTask);
            this._scheduledTasks[index] = newScheduledTask;
        }

        public void RemoveScheduleTask(ScheduledTask scheduledTask)
        {
            // Removes only the first equal entry; a task that is not in the list is ignored,
            // because List.Remove just returns false.
            this._scheduledTasks.Remove(scheduledTask);
        }
    }
}
