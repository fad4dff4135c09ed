/*
 * Hosts the trigger step of the schedule wizard, where the user picks how a scheduled task repeats
 * and sets that kind's options. Initialize copies an existing ScheduledTask into the controls and
 * selects the matching CbRepeat entry. Apply later builds a new task of the chosen kind, carrying
 * over name, description and actions. The CbRepeat index decides the kind: 0 once, 1 monthly, 2
 * weekly, 3 daily, and 4, 5, 6 by interval in hours, minutes or seconds. Control events rerun the
 * check for the current kind, which sets the wizard's CanGoNextPage, and ChangeRepeatInterval
 * shows the settings panel for the selected kind.
 */
using Gardalor;
using Gardalor.GUI;
using GUISDK.Controls;
using GUISDK.Controls.DateSelector;
using System;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Schedule;

namespace Configurator.TabAutomation.TabSchedule
{
    /// <summary>
    /// Interaction logic for ScheduleWizardTriggerPage.xaml
    /// </summary>
    public partial class ScheduleWizardTriggerPage : IScheduleWizardPage
    {
        /// <summary>
        /// Bounds on a by-interval period after it is converted to seconds. The minimum is
        /// inclusive and the maximum exclusive, so 5 passes and 1000000 does not.
        /// </summary>
        private const int MinIntervalSecond = 5;
        private const int MaxIntervalSecond = 1000000;
        
        /// <summary>
        /// Null until Initialize runs; the checks test it before setting CanGoNextPage, and
        /// selection changes are ignored while it is null.
        /// </summary>
        private ScheduleWizard _parentWizard;
        /// <summary>
        /// Unit for by-interval tasks, set only by ChangeRepeatInterval for entries 4 to 6 and read
        /// by the interval check and by Apply.
        /// </summary>
        private ScheduledByIntervalTask.IntervalUnit _timeUnit;
        
        public ScheduleWizardTriggerPage()
        {
            InitializeComponent();

            // The selectors call these handlers whenever a box is checked or cleared, so the month
            // and week checks rerun on every change.
            MonthSelector.CheckedChangeCommand = monthSelectorBox_TextChanged;
            DaysSelector.CheckedChangeCommand = daySelectorBox_TextChanged;
            WeeksSelector.CheckedChangeCommand = dayCheckBox_Click;
        }

        /// <summary>
        /// Fills the controls from initTask and picks the CbRepeat entry for its runtime type; a
        /// task matching none of the five types leaves CbRepeat as it is. The final
        /// ChangeRepeatInterval sets _timeUnit from the chosen entry and reruns the matching check,
        /// so its CanGoNextPage result is the one that stands.
        /// </summary>
        public void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask, IActionSettingsControlFactory actionSettingsControlFactory, IPluginClientToolSet pluginClientToolSet)
        {
            _parentWizard = parent;
            StartDateTime.DateTimeLocal = initTask.LocalStartDateTime;
            RunEventAfteTimeBox.IsChecked = initTask.RunEvenAfterTime;
            
            if (initTask is ScheduledOnceOnlyTask)
            {
                CbRepeat.SelectedIndex = 0;
                CheckOnceSettings();
            }
            else if (initTask is ScheduledEveryDayTask)
            {
                EverydayNumBox.Text = ((ScheduledEveryDayTask)initTask).DayInterval.ToString();
                CbRepeat.SelectedIndex = 3;
                CheckEveryDaySettings();
            }
            else if (initTask is ScheduledEveryWeekTask)
            {
                EveryweekNumBox.Text = ((ScheduledEveryWeekTask)initTask).WeekInterval.ToString();
                CbRepeat.SelectedIndex = 2;
                foreach (var day in ((ScheduledEveryWeekTask)initTask).GetDaysList())
                {
                    // Weekday boxes run Monday to Sunday, while DayOfWeek counts Sunday as 0.
                    // Monday (1) maps to box 0, Saturday (6) to box 5 and Sunday to box 6.
                    var index = day == DayOfWeek.Sunday ? 6 : (int) day - 1;
                    WeeksSelector.ItemsSource[index].IsChecked = true;
                }
                CheckEveryWeekSettings();
            }
            else if (initTask is ScheduledEveryMonthTask)
            {
                CbRepeat.SelectedIndex = 1;

                var monthSelectorBoxes = MonthSelector.ItemsSource;
                foreach (var monthIndex in ((ScheduledEveryMonthTask)initTask).GetMonthList())
                {
                    // Months and days are 1-based in the task and 0-based in the selector lists,
                    // so month 3 checks the third box, index 2.
                    monthSelectorBoxes[monthIndex - 1].IsChecked = true;
                }
                var daySelectorBoxes = DaysSelector.ItemsSource;
                foreach (var dayIndex in ((ScheduledEveryMonthTask)initTask).GetDaysList())
                {
                    daySelectorBoxes[dayIndex - 1].IsChecked = true;
                }
                CheckEveryMonthSettings();
            }
            else if (initTask is ScheduledByIntervalTask)
            {
                // Hours, minutes and seconds map to entries 4, 5 and 6; any other unit leaves the
                // selection unchanged.
                switch (((ScheduledByIntervalTask)initTask).Unit)
                {
                    case ScheduledByIntervalTask.IntervalUnit.Hour:
                        CbRepeat.SelectedIndex = 4;
                        break;
                    case ScheduledByIntervalTask.IntervalUnit.Minute:
                        CbRepeat.SelectedIndex = 5;
                        break;
                    case ScheduledByIntervalTask.IntervalUnit.Second:
                        CbRepeat.SelectedIndex = 6;
                        break;
                    default:
                        break;
                }

                TbRunInterval.Text = ((ScheduledByIntervalTask)initTask).Interval.ToString();
                // _timeUnit is not yet updated for the new entry here; ChangeRepeatInterval below
                // sets it and reruns this check.
                CheckRunByIntervalSettings();
            }
            ChangeRepeatInterval();
        }

        /// <summary>
        /// Replaces outTask with a new task of the kind selected in CbRepeat, keeping its name,
        /// description and actions. If no case matches, such as index -1, outTask stays the same
        /// object. Start time and the run-after flag are set on the result in every case.
        /// </summary>
        public void Apply(ref ScheduledTask outTask)
        {
            var selectedIndex = CbRepeat.SelectedIndex;
            switch (selectedIndex)
            {
                case 0:
                    {
                        var newTask = new ScheduledOnceOnlyTask(outTask.TaskName, outTask.TaskDescription)
                        {
                            Actions = outTask.Actions
                        };
                        outTask = newTask;
                        break;
                    }
                case 1:
                    {
                        var newTask = new ScheduledEveryMonthTask(outTask.TaskName, outTask.TaskDescription);
                        var monthSelectorBoxes = MonthSelector.ItemsSource;
                        for (int i = 0; i < monthSelectorBoxes.Count; i++)
                        {
                            // Box i stands for month i + 1, the reverse of the mapping in
                            // Initialize.
                            if (monthSelectorBoxes[i].IsChecked == true)
                                newTask.AddMonth(i + 1);
                        }
                        var daySelectorBoxes = DaysSelector.ItemsSource;
                        foreach (var daySelectorBox in daySelectorBoxes)
                        {
                            if (daySelectorBox.IsChecked == true)
                            {
                                // Day numbers come from each box's content text rather than its
                                // position. Content that does not parse as an integer adds day 32,
                                // which Initialize maps back to the 32nd box.
                                var index = int.TryParse(daySelectorBox.Content.ToString(), out var t) ? t : 32;
                                newTask.AddDay(index);
                            }
                        }
                        newTask.Actions = outTask.Actions;
                        outTask = newTask;
                        break;
                    }
                case 2:
                    {
                        // int.Parse throws FormatException on text that is not an integer;
                        // CheckEveryWeekSettings keeps CanGoNextPage false for such text.
                        var newTask = new ScheduledEveryWeekTask(outTask.TaskName, outTask.TaskDescription)
                        {
                            WeekInterval = int.Parse(EveryweekNumBox.Text)
                        };
                        var weekSelectorBoxes = WeeksSelector.ItemsSource;
                        for (int i = 0; i < weekSelectorBoxes.Count; i++)
                        {
                            if (weekSelectorBoxes[i].IsChecked == true)
                            {
                                // This is the inverse of the weekday mapping in Initialize: box 0
                                // gives (0 + 1) % 7 = 1, Monday, and box 6 gives 7 % 7 = 0,
                                // Sunday.
                                var day = (i + 1) % 7;
                                newTask.AddDay((DayOfWeek) day);

                            }
                        }
                        newTask.Actions = outTask.Actions;
                        outTask = newTask;
                        break;
                    }
                case 3:
                    {
                        var newTask = new ScheduledEveryDayTask(outTask.TaskName, outTask.TaskDescription)
                        {
                            DayInterval = int.Parse(EverydayNumBox.Text)
                        };
                        newTask.Actions = outTask.Actions;
                        outTask = newTask;
                        break;
                    }
                // Entries 4, 5 and 6 build the same task; only _timeUnit, set when the entry was
                // selected, tells hours, minutes and seconds apart.
                case 4:
                    {
                        var newTask = new ScheduledByIntervalTask(outTask.TaskName, outTask.TaskDescription)
                        {
                            Unit = _timeUnit,
                            Interval = UInt32.Parse(TbRunInterval.Text)
                        };
                        newTask.Actions = outTask.Actions;
                        outTask = newTask;
                        break;
                    }
                case 5:
                    {
                        var newTask = new ScheduledByIntervalTask(outTask.TaskName, outTask.TaskDescription)
                        {
                            Unit = _timeUnit,
                            Interval = UInt32.Parse(TbRunInterval.Text)
                        };
                        newTask.Actions = outTask.Actions;
                        outTask = newTask;
                        break;
                    }
                case 6:
                    {
                        var newTask = new ScheduledByIntervalTask(outTask.TaskName, outTask.TaskDescription)
                        {
                            Unit = _timeUnit,
                            Interval = UInt32.Parse(TbRunInterval.Text)
                        };
                        newTask.Actions = outTask.Actions;
                        outTask = newTask;
                        break;
                    }
            }

            // These are applied after the switch, so every result, including an unchanged task,
            // gets the page's start time and run-after flag.
            outTask.LocalStartDateTime = StartDateTime.DateTimeLocal;
            outTask.RunEvenAfterTime = RunEventAfteTimeBox.IsChecked == true;
        }

        private void everydayNumBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckEveryDaySettings();
        }

        /// <summary>
        /// A once-only task needs no extra settings, so Next is allowed as soon as the wizard is
        /// set.
        /// </summary>
        private void CheckOnceSettings()
        {
            if (_parentWizard != null)
            {
                _parentWizard.CanGoNextPage = true;
            }
        }

        /// <summary>
        /// Next is allowed whenever the day text parses as an int.
        /// </summary>
        private void CheckEveryDaySettings()
        {
            int dayInterval;
            if (_parentWizard != null)
            {
                _parentWizard.CanGoNextPage = int.TryParse(EverydayNumBox.Text, out dayInterval);
            }
        }

        /// <summary>
        /// Next is allowed only when the week interval is a number and at least one weekday is
        /// checked.
        /// </summary>
        private void CheckEveryWeekSettings()
        {
            int weekInterval;
            if (_parentWizard != null && int.TryParse(EveryweekNumBox.Text, out weekInterval))
            {
                var weekSelectorBoxes = WeeksSelector.ItemsSource;
                var atLeastOneDayChecked = false;
                foreach (var daySelectorBox in weekSelectorBoxes)
                {
                    if (daySelectorBox.IsChecked == true)
                    {
                        atLeastOneDayChecked = true;
                        break;
                    }
                }
                _parentWizard.CanGoNextPage = atLeastOneDayChecked;
            }
            else if (_parentWizard != null)
            {
                // Text that is not an int disables Next whatever days are checked.
                _parentWizard.CanGoNextPage = false;
            }
        }

        /// <summary>
        /// Accepts only a positive uint, converts it to seconds with _timeUnit and enables Next
        /// when the result lies in [MinIntervalSecond, MaxIntervalSecond). For example, 2 minutes
        /// gives 120 seconds and passes, 4 seconds fails, and 300 hours gives 1080000 seconds and
        /// fails.
        /// </summary>
        private void CheckRunByIntervalSettings()
        {
            if (_parentWizard != null)
            {
                // Empty text, non-numeric text and zero all disable Next before any conversion.
                if (string.IsNullOrEmpty(TbRunInterval.Text) || !UInt32.TryParse(TbRunInterval.Text, out var interval) || interval == 0)
                {
                    _parentWizard.CanGoNextPage = false;
                    return;
                }
                if (_timeUnit == ScheduledByIntervalTask.IntervalUnit.Minute)
                    interval *= 60;
                else if (_timeUnit == ScheduledByIntervalTask.IntervalUnit.Hour)
                    interval *= 3600;
                _parentWizard.CanGoNextPage = interval < MaxIntervalSecond && interval >= MinIntervalSecond;
            }
        }

        /// <summary>
        /// Next is allowed only when at least one month and at least one day are checked. If a
        /// selector's ItemsSource is null, the method returns without touching CanGoNextPage.
        /// </summary>
        private void CheckEveryMonthSettings()
        {
            var monthSelectorBoxes = MonthSelector.ItemsSource;
            if (monthSelectorBoxes == null)
                return;
            bool atLeastOneEnabled = false;
            foreach (var monthSelectorBox in monthSelectorBoxes)
            {
                if (monthSelectorBox.IsChecked == true)
                {
                    atLeastOneEnabled = true;
                    break;
                }
            }
            if (!atLeastOneEnabled)
            {
                if (_parentWizard != null)
                    _parentWizard.CanGoNextPage = false;
                
                return;
            }
            
            var daySelectorBoxes = DaysSelector.ItemsSource;
            if (daySelectorBoxes == null) 
                return;
            
            // Returns at the first checked day; reaching the end of the loop means no day is
            // checked.
            foreach (var daySelectorBox in daySelectorBoxes)
            {
                if (daySelectorBox.IsChecked != true)
                    continue;
                if (_parentWizard != null)
                    _parentWizard.CanGoNextPage = true;
                
                return;
            }
            _parentWizard.CanGoNextPage = false;
        }

        private void everyweekNumBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckEveryWeekSettings();
        }

        private void dayCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckEveryWeekSettings();
        }

        private void monthSelectorBox_TextChanged(object sender, RoutedEventArgs e)
        {
            CheckEveryMonthSettings();
        }

        private void daySelectorBox_TextChanged(object sender, RoutedEventArgs e)
        {
            CheckEveryMonthSettings();
        }

        /// <summary>
        /// Reruns the interval check, then updates the seconds warning unless the combo box has no
        /// selected item or WarningTextBlock is not set yet.
        /// </summary>
        private void tbRunInterval_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckRunByIntervalSettings();
            if(CbRepeat.SelectionBoxItem == null) return;
            if(WarningTextBlock == null) return;
            SetVisibilityWarningOfIntervalSecond();
        }

        /// <summary>
        /// The warning shows only for entry 6, seconds, and only when the raw value falls outside
        /// [5, 1000000). Failed parsing leaves interval at 0, so empty or non-numeric text shows
        /// it. For example, 3 shows the warning and 60 hides it.
        /// </summary>
        private void SetVisibilityWarningOfIntervalSecond()
        {
            if (CbRepeat.SelectedIndex != 6)
            {
                WarningTextBlock.Visibility = Visibility.Hidden;
                return;
            }
            UInt32.TryParse(TbRunInterval.Text, out var interval);
            var visibleValue = !(interval >= MinIntervalSecond && interval < MaxIntervalSecond);
            WarningTextBlock.Visibility = visibleValue ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Ignores selection changes until Initialize has set _parentWizard, so changes made before
        /// then do not run the panel logic.
        /// </summary>
        private void OnCbRepeatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_parentWizard != null)
                ChangeRepeatInterval();
        }

        /// <summary>
        /// Shows the settings panel that belongs to the selected entry, collapses the others and
        /// runs that entry's check, so CanGoNextPage follows the new kind. The three interval
        /// entries share one panel and differ only in the unit label and _timeUnit.
        /// </summary>
        private void ChangeRepeatInterval()
        {
            // The warning depends on SelectedIndex alone, so it can be refreshed before the
            // switch.
            SetVisibilityWarningOfIntervalSecond();
            switch (CbRepeat.SelectedIndex)
            {
                case 0:
                    EverydaySettingsPanel.Visibility = Visibility.Collapsed;
                    EveryweekSettingsPanel.Visibility = Visibility.Collapsed;
                    EverymonthSettingsPanel.Visibility = Visibility.Collapsed;
                    ByintervalSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckOnceSettings();
                    break;

                case 1:
                    EverydaySettingsPanel.Visibility = Visibility.Collapsed;
                    EveryweekSettingsPanel.Visibility = Visibility.Collapsed;
                    EverymonthSettingsPanel.Visibility = Visibility.Visible;
                    ByintervalSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckEveryMonthSettings();
                    break;

                case 2:
                    EverydaySettingsPanel.Visibility = Visibility.Collapsed;
                    EveryweekSettingsPanel.Visibility = Visibility.Visible;
                    EverymonthSettingsPanel.Visibility = Visibility.Collapsed;
                    ByintervalSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckEveryWeekSettings();
                    break;

                case 3:
                    EverydaySettingsPanel.Visibility = Visibility.Visible;
                    EveryweekSettingsPanel.Visibility = Visibility.Collapsed;
                    EverymonthSettingsPanel.Visibility = Visibility.Collapsed;
                    ByintervalSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckEveryDaySettings();
                    break;

                case 4:
                    // _timeUnit must be set before CheckRunByIntervalSettings, which converts the
                    // interval to seconds with it.
                    _timeUnit = ScheduledByIntervalTask.IntervalUnit.Hour;
                    UnitTextBlock.Text = Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Hours;
                    ByintervalSettingsPanel.Visibility = Visibility.Visible;
                    EverydaySettingsPanel.Visibility = Visibility.Collapsed;
                    EveryweekSettingsPanel.Visibility = Visibility.Collapsed;
                    EverymonthSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckRunByIntervalSettings();
                    break;

                case 5:
                    UnitTextBlock.Text = Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Minutes;
                    _timeUnit = ScheduledByIntervalTask.IntervalUnit.Minute;
                    ByintervalSettingsPanel.Visibility = Visibility.Visible;
                    EverydaySettingsPanel.Visibility = Visibility.Collapsed;
                    EveryweekSettingsPanel.Visibility = Visibility.Collapsed;
                    EverymonthSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckRunByIntervalSettings();
                    break;

                case 6:
                    UnitTextBlock.Text = Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizardTriggerPage.Seconds;
                    _timeUnit = ScheduledByIntervalTask.IntervalUnit.Second;
                    ByintervalSettingsPanel.Visibility = Visibility.Visible;
                    EverydaySettingsPanel.Visibility = Visibility.Collapsed;
                    EveryweekSettingsPanel.Visibility = Visibility.Collapsed;
                    EverymonthSettingsPanel.Visibility = Visibility.Collapsed;
                    CheckRunByIntervalSettings();
                    break;
            }
        }
    }
}
