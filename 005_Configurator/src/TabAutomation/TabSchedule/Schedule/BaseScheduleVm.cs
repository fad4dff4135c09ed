/*
 * Base for schedule view models: copies the task's local start time before derived constructors
 * run, so they can format it into Description.
 */
using System;
using Gardalor.Schedule;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    internal abstract class BaseScheduleVm : BaseViewModel
    {
        protected BaseScheduleVm(ScheduledTask task)
        {
            StartTime = task.LocalStartDateTime;
        }

        public DateTime StartTime { get; set; }

        public string Description
        {
            get => NotifyPropertyGet(() => Description);
            set => NotifyPropertySet(() => Description, value);
        }
    }
}
