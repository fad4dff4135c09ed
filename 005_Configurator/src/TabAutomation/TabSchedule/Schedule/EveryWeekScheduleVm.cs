/*
 * Builds a one-line summary of a weekly scheduled task from its week interval and selected days.
 * SetDescription picks one of four phrasings: all seven days every week, all seven days every N
 * weeks, listed days every week, or listed days every N weeks. DaysOfWeekToString turns the day
 * list into localized names separated by commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Schedule;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    internal sealed class EveryWeekScheduleVm : BaseScheduleVm
    {
        public EveryWeekScheduleVm(ScheduledEveryWeekTask task)
            : base(task)
        {
            SetDescription(task.WeekInterval, task.GetDaysList());
        }

        private void SetDescription(int interval, List<DayOfWeek> daysOfWeek)
        {
            // Example: interval 1 with 7 days gives the every-day text with the start time, while
            // interval 3 with 7 days gives EveryDayIntervalWeek filled with 3.
            var isAllDaysEveryWeek = interval == 1 && daysOfWeek.Count == 7;
            var isAllDaysMoreCertainWeek = interval != 1 && daysOfWeek.Count == 7;

            if (isAllDaysEveryWeek)
            {
                var startTimeStr = StartTime.ToString(Configurator.Properties.Resources.LongTime_format);
                var localTimeTimeStr = StartTime.ToString(Configurator.Properties.Resources.DateAndTime_format);
                Description = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.EveryDayInCertainTime, startTimeStr, localTimeTimeStr);
                return;
            }

            if (isAllDaysMoreCertainWeek)
            {
                Description = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.EveryDayIntervalWeek, interval);
                return;
            }

            // Reached whenever the day count is not 7; an empty day list throws inside
            // DaysOfWeekToString.
            var daysOfWeekStr = DaysOfWeekToString(daysOfWeek);
            // For interval 1, [Monday, Friday] gives the EveryWeekAndDays text; for interval 2,
            // both the 2 and the names go to IntervalWeekAndDays.
            var isMoreCertainWeek = interval == 1 && daysOfWeek.Count != 7;
            Description = isMoreCertainWeek ? string.Format(Localization.Strings.Configurator.ScheduledTasksControl.EveryWeekAndDays, daysOfWeekStr)
                                            : string.Format(Localization.Strings.Configurator.ScheduledTasksControl.IntervalWeekAndDays, interval, daysOfWeekStr);
        }

        /// <summary>
        /// Получить строку со списком дней из списка дней.
        /// </summary>
        private static string DaysOfWeekToString(List<DayOfWeek> daysOfWeek)
        {
            // At least one day is required; an empty list throws ArgumentException.
            if (!daysOfWeek.Any())
                throw new ArgumentException($"The list {nameof(daysOfWeek)} must contain elements.");

            var daysOfWeekStr = string.Empty;
            foreach (var dayOfWeek in daysOfWeek)
            {
                switch (dayOfWeek)
                {
                    case DayOfWeek.Monday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Monday;
                        break;
                    case DayOfWeek.Tuesday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Tuesday;
                        break;
                    case DayOfWeek.Wednesday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Wednesday;
                        break;
                    case DayOfWeek.Thursday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Thursday;
                        break;
                    case DayOfWeek.Friday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Friday;
                        break;
                    case DayOfWeek.Saturday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Saturday;
                        break;
                    case DayOfWeek.Sunday:
                        daysOfWeekStr += Localization.Strings.GUI.DayActiveIntervalSelector.Sunday;
                        break;
                }

                // Every name, including the last, is followed by ", ", so two days build "A, B, "
                // before trimming.
                daysOfWeekStr += ", ";
            }

            // Spaces are trimmed before commas because the trailing space would otherwise stop the
            // comma from being removed; "A, B, " becomes "A, B".
            var result = daysOfWeekStr.Trim(' ');
            result = result.Trim(',');
            return result;
        }
    }
}
