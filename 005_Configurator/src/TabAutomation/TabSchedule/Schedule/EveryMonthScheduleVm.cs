/*
 * Builds a readable summary of a monthly scheduled task. The constructor turns the task's month
 * numbers into month names in the current culture. It passes them, with the task's day numbers, to
 * SetDescriptions, which picks one phrasing from how many months and days are selected. That
 * method fills Description, and for partial selections also fills MonthsDescription and
 * DaysDescription. NumbersToIntervals compresses day numbers into ranges for that text.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Schedule;
using GUISDK.Helpers;

namespace Configurator.TabAutomation.TabSchedule.Schedule
{
    internal sealed class EveryMonthScheduleVm : BaseScheduleVm
    {
        public EveryMonthScheduleVm(ScheduledEveryMonthTask task)
            : base(task)
        {
            // Month names follow the current culture at the moment of construction.
            var months = task.GetMonthList().Select(m => System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(m)).ToList();
            var numbersOfMonth = task.GetDaysList();
            SetDescriptions(months, numbersOfMonth);
        }

        public string MonthsDescription
        {
            get => NotifyPropertyGet(() => MonthsDescription);
            set => NotifyPropertySet(() => MonthsDescription, value);
        }

        public string DaysDescription
        {
            get => NotifyPropertyGet(() => DaysDescription);
            set => NotifyPropertySet(() => DaysDescription, value);
        }

        /// <summary>
        /// Сгенерировать описание настроек задачи.
        /// </summary>
        /// <param name="months">Занчения месяцев (январь, февраль).</param>
        /// <param name="numbersOfMonth">Значения чисел. Например, [3, 4, 5, 8, 9, 10]. Диапазоны: 3-5, 8-10.</param>
        private void SetDescriptions(List<string> months, List<int> numbersOfMonth)
        {
            // В последний день (32-ое число) выбраны или определенные месяцы или все.
            if (numbersOfMonth.Contains(32))
            {
                // Каждый в последний день
                if (months.Count == 12)
                {
                    Description = Localization.Strings.Configurator.ScheduledTasksControl.EveryMonthInLastDay;
                    return;
                }

                // Определенные месяцы в последний день
                Description = Localization.Strings.Configurator.ScheduledTasksControl.CertainMonthsInLastDay;
                // Months must be non-empty here, because Aggregate throws on an empty sequence.
                // The joined names, such as "January, March", fill the Months template, and any
                // days selected besides 32 are not described on this path.
                var monthsStr = months.Aggregate((s1, s2) => $"{s1}, {s2}");
                MonthsDescription = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.Months, monthsStr);
                return;
            }

            // Пример: в 10.10 каждый день.
            if (months.Count == 12 && numbersOfMonth.Count == 31)
            {
                // All months and all 31 days use the same every-day text as the weekly view model,
                // with the start time formatted by two resource format strings.
                var startTimeStr = StartTime.ToString(Configurator.Properties.Resources.LongTime_format);
                var localTimeTimeStr = StartTime.ToString(Configurator.Properties.Resources.DateAndTime_format);
                Description = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.EveryDayInCertainTime, startTimeStr, localTimeTimeStr);
                return;
            }

            // Joined once for every branch below; like above, an empty months list would throw
            // here.
            var monthsList = months.Aggregate((s1, s2) => $"{s1}, {s2}");

            // Каждый день выбранных месяцев
            if (months.Count != 12 && numbersOfMonth.Count == 31)
            {
                // Fewer than 12 months but all 31 days: only the month list is shown.
                Description = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.EveryDayByMonths, monthsList);
                return;
            }

            // Каждый месяц выбранных дней
            var intervals = NumbersToIntervals(numbersOfMonth);
            // Stays empty when there are no day numbers, which avoids calling Aggregate on an
            // empty interval list.
            var intervalsStr = string.Empty;
            if (intervals.Count > 0)
                intervalsStr = intervals.Aggregate((s1, s2) => $"{s1}, {s2}");

            // Example: all 12 months with days [1, 2, 3, 15] give the EveryMonthsbyDays text
            // filled with "1-3, 15".
            if (months.Count == 12 && numbersOfMonth.Count != 31)
            {
                Description = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.EveryMonthsbyDays, intervalsStr);
                return;
            }

            // Определенные месяцы определенных дней
            Description = Localization.Strings.Configurator.ScheduledTasksControl.CertainMonthsAndDays;
            // Remaining case of some months and some days. For example, January and March with
            // days [5, 6, 7] give Months "January, March" and Days "5-7", while Description holds
            // only the fixed heading.
            MonthsDescription = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.Months, monthsList);
            DaysDescription = string.Format(Localization.Strings.Configurator.ScheduledTasksControl.Days, intervalsStr);
        }

        /// <summary>
        /// Преобразование списка чисел в формат диапазонов.
        /// </summary>
        /// <param name="numbers">Исходный список. Например, [3, 4, 5, 8, 9, 10].</param>
        /// <returns>Результат со значением уже приведенным к формату диапазонов. Например, [3-5,8-10].</returns>
        private List<string> NumbersToIntervals(List<int> numbers)
        {
            var result = new List<string>();
            // Empty input gives an empty list, which SetDescriptions turns into an empty interval
            // string.
            if (numbers.Count == 0)
                return result;

            // Runs are found only between neighbours, so consecutive days must be adjacent and
            // ascending to merge. Trace of [3, 4, 5, 8, 9, 10]: 4 continues the run, 5 closes
            // "3-5", 8 follows a gap and starts "8", and 10 is last and closes "8-10", giving
            // ["3-5", "8-10"].
            var firstNumber = numbers[0];
            var beforeNumber = firstNumber;
            var currentIntervalStr = firstNumber.ToString();
            // A single number becomes one entry, e.g. [7] gives ["7"].
            if (numbers.Count == 1)
            {
                result.Add(currentIntervalStr);
                return result;
            }

            for (var i = 1; i < numbers.Count; i++)
            {
                var currentNumber = numbers[i];
                // 0 marks that there is no next element, so the last number always ends its run.
                var nextNumber = i < numbers.Count - 1 ? numbers[i + 1] : 0;
                // A gap from the previous number starts a new entry. Unfinished text is added to
                // the result first; for example, in [1, 3] the lone "1" is added here. The new
                // number is then written and closed at once if the next number does not follow it,
                // so the 3 becomes "3".
                if (currentNumber != beforeNumber + 1)
                {
                    if (currentIntervalStr != string.Empty)
                    {
                        result.Add(currentIntervalStr);
                        currentIntervalStr = string.Empty;
                    }

                    currentIntervalStr += currentNumber;
                    if (nextNumber == 0 || nextNumber != currentNumber + 1)
                    {
                        result.Add(currentIntervalStr);
                        currentIntervalStr = string.Empty;
                    }
                }
                else if (nextNumber != currentNumber + 1)
                {
                    // The current number continues the run but the next does not, so the range is
                    // closed, e.g. [3, 4, 5] ends with "3-5".
                    currentIntervalStr += $"-{currentNumber}";
                    result.Add(currentIntervalStr);
                    currentIntervalStr = string.Empty;
                }

                // Updated on every step, because the gap test compares each number with the one
                // before it.
                beforeNumber = currentNumber;
            }

            return result;
        }
    }
}
