/*
 * Describes a one-time scheduled task: the start time is formatted two ways and combined with a
 * "will" or "was" word into the OnceOnlyDescription text.
 */
using System;
using Gardalor.Schedule;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    internal sealed class OnceOnlyScheduleVm : BaseScheduleVm
    {
        public OnceOnlyScheduleVm(ScheduledOnceOnlyTask task)
            : base(task)
        {
            var startTime = StartTime.ToString(Configurator.Properties.Resources.LongTime_format);
            var localTime = StartTime.ToString(Configurator.Properties.Resources.DateAndTime_format);
            // The tense is chosen once, by comparing with DateTime.Now in the constructor, and is
            // not recalculated as time passes.
            var will = StartTime > DateTime.Now ? Localization.Strings.Configurator.ScheduledTasksControl.Will : Localization.Strings.Configurator.ScheduledTasksControl.Was;

            Description = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.OnceOnlyDescription,
                                        will,
                                        startTime,
                                        localTime);
        }
    }
}
