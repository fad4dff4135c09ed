/*
 * Turns a by-interval task into the description shown for it. The constructor asks
 * IntervalToMeasureWord for the unit word that fits the count, then formats the count and that
 * word into Description. An IntervalUnit other than seconds, minutes or hours throws
 * InvalidEnumArgumentException.
 */
using System.ComponentModel;
using Gardalor.Schedule;
using Localization.Strings.Configurator;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    using ScheduledTasksControl = Localization.Strings.Configurator.ScheduledTasksControl;
    sealed class ByIntervalScheduleVm : BaseScheduleVm
    {
        public ByIntervalScheduleVm(ScheduledByIntervalTask task) 
            : base(task)
        {
            string intervalMeasurement = IntervalToMeasureWord(task.Interval, task.Unit);
            Description = string.Format(ScheduledTasksControl.IntervalDescription, task.Interval, intervalMeasurement);
        }

        private string IntervalToMeasureWord(uint interval, ScheduledByIntervalTask.IntervalUnit measure)
        {
            string[] words;
            switch (measure)
            {
                case ScheduledByIntervalTask.IntervalUnit.Second:
                    words = new[] { ScheduledTasksControl.SecondsVin, ScheduledTasksControl.SecondsIm, ScheduledTasksControl.SecondsRod };
                    break;
                case ScheduledByIntervalTask.IntervalUnit.Minute:
                    words = new[] { ScheduledTasksControl.MinutesVin, ScheduledTasksControl.MinutesIm, ScheduledTasksControl.MinutesRod };
                    break;
                case ScheduledByIntervalTask.IntervalUnit.Hour:
                    words = new [] { ScheduledTasksControl.HoursVin, ScheduledTasksControl.HoursIm, ScheduledTasksControl.HoursRod };
                    break;
                default:
                    throw new InvalidEnumArgumentException("measure");
            }
            // Counts whose last two digits lie from 5 to 19, such as 12 or 115, take words[2]
            // whatever their last digit is.
            if(interval % 100 > 4 && interval % 100 < 20)
                return words[2];
            // The last digit, capped at 5, picks the form: 1 gives words[0], 2 to 4 give words[1],
            // and 0 or 5 to 9 give words[2]. So 21 gives words[0] and 23 gives words[1].
            var choiceArray = new[] { 2, 0, 1, 1, 1, 2 };
            var coefValue = ((interval % 10) < 5 ? interval % 10 : 5);
            var index = choiceArray[coefValue];
            return words[index];
        }
    }
}
