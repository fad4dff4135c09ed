/*
 * Builds the Description for a daily schedule. With a day interval of 1 it formats StartTime in
 * two formats, MinutesSeconds and TimeFormat, into the every-day text; any other interval formats
 * only the day count.
 */
using Gardalor.Schedule;
using Localization.Strings.Configurator;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    using ScheduledTasksControl = Localization.Strings.Configurator.ScheduledTasksControl;
    sealed class EveryDayScheduleVm : BaseScheduleVm
    {
        public EveryDayScheduleVm(ScheduledEveryDayTask task) 
            : base(task)
        {
            if (task.DayInterval == 1)
            {
                var startTime = StartTime.ToString(global::ScheduleFormats.MinutesSeconds);
                var endTime = StartTime.ToString(global::ScheduleFormats.TimeFormat);
                Description = string.Format(ScheduledTasksControl.EveryDayInCertainTime, startTime, endTime);
            }
            else
            {
                Description = string.Format(ScheduledTasksControl.EveryDayDescription2, task.DayInterval);
            }
        }
    }
}
