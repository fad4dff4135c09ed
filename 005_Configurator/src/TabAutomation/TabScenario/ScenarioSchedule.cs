using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.GUI;

namespace Configurator
{
    /// <summary>
    /// The week's schedule of a scenario action's runs (its restrictions): a day selector for each day, Monday
    /// first, whose slots are Selected (the action may run) or not. The result is a copy; the one handed to
    /// <see cref="Initialize"/> stays as it was.
    /// </summary>
    internal class ScenarioSchedule : UserControl, IDisposable
    {
        private readonly StackPanel _days = new StackPanel();
        private readonly List<DayActiveIntervalSelector> _selectors = new List<DayActiveIntervalSelector>();

        public ScenarioSchedule()
        {
            Content = _days;
        }

        /// <summary>The schedule as the selectors show it.</summary>
        public WeekIntervals ResultSheduleWeekIntervals { get; private set; }

        /// <summary>Shows the schedule (none: every slot of every day Selected).</summary>
        public void Initialize(WeekIntervals weekIntervals)
        {
            ResultSheduleWeekIntervals = new WeekIntervals { IsAllDaysOfWeekEqual = false };
            for (var i = 0; i < 7; i++)
            {
                var selector = new DayActiveIntervalSelector
                {
                    Tag = i,
                    ActiveStatus = SelectedStatus.Selected,
                    DefaultStatus = SelectedStatus.NotSelected,
                    DayTranscription = DayActiveIntervalSelector.DaysTranscription.GetTranscriptionByIndex(i)
                };
                selector.SelectedInterval = weekIntervals != null ? weekIntervals.GetDay(i) : FullDay(selector.Cnt);
                ResultSheduleWeekIntervals.SetInterval(i, selector.SelectedInterval);
                selector.OnChanged += OnDayChanged;
                _selectors.Add(selector);
                _days.Children.Add(selector);
            }
        }

        public void Dispose()
        {
            foreach (var selector in _selectors)
            {
                selector.OnChanged -= OnDayChanged;
                selector.Dispose();
            }
        }

        private void OnDayChanged(object sender, EventArgs e)
        {
            var selector = (DayActiveIntervalSelector)sender;
            ResultSheduleWeekIntervals.SetInterval((int)selector.Tag, selector.SelectedInterval);
        }

        private static DayIntervals FullDay(int slots)
        {
            var day = new DayIntervals();
            for (var j = 0; j < slots; j++)
            {
                day.AddInterval(DayIntervals.StandartDay.AddMinutes(1440.0 * j / slots),
                    DayIntervals.StandartDay.AddMinutes(1440.0 * (j + 1) / slots), SelectedStatus.Selected);
            }

            return day;
        }
    }
}
