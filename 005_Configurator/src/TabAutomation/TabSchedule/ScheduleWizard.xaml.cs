/*
 * Runs a three-step dialog that edits a scheduled task: name and description, then trigger, then
 * actions. All pages share _currentTask, a deep copy of the task passed in or a new once-only
 * task. Each page is initialized with that task when shown and writes its state back through Apply
 * on Next, on Finish, and on Previous when the page is valid. A page enables Next or Finish
 * through CanGoNextPage. That setter also applies the page to a throwaway copy to refresh a
 * readable summary of the schedule. Result stays null until Finish is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.ComponentModel;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.Schedule;
using GUISDK.Controls;
using CommonTools;
using Configurator.TabAutomation.TabSchedule.Schedule;

namespace Configurator.TabAutomation.TabSchedule
{
    /// <summary>
    /// Interaction logic for ScheduleWizard.xaml
    /// </summary>
    public partial class ScheduleWizard : Window
    {
        #region Wizard class

        /// <summary>
        /// Each value is cast to an index into _wizardPages in SetStage, so the enum order must
        /// match the page array.
        /// </summary>
        private enum Stages
        {
            TaskNameAndDesc,
            TaskTrigger,
            TaskActions
        };

        /// <summary>
        /// Navigation order; _curStage indexes this list, and its first and last entries decide
        /// when Previous is disabled and Finish replaces Next.
        /// </summary>
        private readonly List<Stages> _stagesList = new List<Stages>();
        private int _curStage;
        private readonly UserControl[] _wizardPages;
        private IScheduleWizardPage _curPage;

        private ScheduledTask _currentTask;
        /// <summary>
        /// Stays null until Finish; Cancel leaves it null.
        /// </summary>
        private ScheduledTask _resultTask;
        private readonly SecChannel _chDef;
        private readonly IActionHost _actionHost;
        private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
        private readonly IPluginClientToolSet _pluginClientToolSet;

        public ScheduleWizard(ScheduledTask initTask, SecChannel chDef, IActionHost actionHost, IActionSettingsControlFactory actionSettingsControlFactory, IPluginClientToolSet pluginClientToolSet)
        {
            InitializeComponent();
            _chDef = chDef;
            _actionHost = actionHost;
            _actionSettingsControlFactory = actionSettingsControlFactory;
            _pluginClientToolSet = pluginClientToolSet;

            _wizardPages = new UserControl[]
                           {
                               new ScheduleWizardTaskPage(),
                               new ScheduleWizardTriggerPage(),
                               new ScheduleWizardActionsPage()
                           };

            AddStage(Stages.TaskNameAndDesc);
            AddStage(Stages.TaskTrigger);
            AddStage(Stages.TaskActions);

            _resultTask = null;

            // The wizard edits a copy, so the caller's task changes only through Result after
            // Finish.
            _currentTask = initTask != null ? ObjectCopier.DeepCopy(initTask) : new ScheduledOnceOnlyTask(string.Empty, string.Empty);
            _curStage = 0;
            SetStage(Stages.TaskNameAndDesc);
            // No summary on the first page; Next and Previous make it visible on later stages.
            SummaryTextBlock.Visibility = Visibility.Hidden;
        }

        private string StageToString(Stages stage)
        {
            switch (stage)
            {
                case Stages.TaskNameAndDesc:
                    return Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.TaskNameNDescriptionStage;
                case Stages.TaskTrigger:
                    return Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.TaskTriggerStage;
                case Stages.TaskActions:
                    return Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.TaskActionsStage;
                default:
                    return string.Empty;
            }
        }

        private void AddStage(Stages stage)
        {
            _stagesList.Add(stage);
        }

        private void SetStage(Stages stage)
        {
            var newContent = _wizardPages[(int)stage];

            bool isLastPage = stage == _stagesList[_stagesList.Count - 1];

            // Both forward buttons start disabled on every page shown, and the page itself enables
            // them through CanGoNextPage.
            BNext.IsEnabled = false;
            BFinish.IsEnabled = false;

            BPrevious.IsEnabled = stage != _stagesList[0];

            BNext.Visibility = !isLastPage ? Visibility.Visible : Visibility.Collapsed;
            BFinish.Visibility = isLastPage ? Visibility.Visible : Visibility.Collapsed;

            TbHeader.Text = StageToString(stage);

            CcPlace.Content = newContent;
            // A page that does not implement IScheduleWizardPage leaves _curPage null and is not
            // initialized. Pages receive the wizard itself, which exposes CanGoNextPage, together
            // with the shared working task.
            _curPage = newContent as IScheduleWizardPage;
            _curPage?.Initialize(this, _chDef, _actionHost, _currentTask, _actionSettingsControlFactory, _pluginClientToolSet);
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting _resultTask leaves Result null.
            Close();
        }

        #endregion

        #region Schedule info

        /// <summary>
        /// Reads and writes the Finish button on the last stage and the Next button on every other
        /// stage.
        /// </summary>
        public bool CanGoNextPage
        {
            get
            {
                return _curStage == _stagesList.Count - 1 ? 
                    BFinish.IsEnabled : 
                    BNext.IsEnabled;
            }
            set
            {
                if (_curStage == _stagesList.Count - 1)
                {
                    BFinish.IsEnabled = value;
                }
                else
                    BNext.IsEnabled = value;

                try
                {
                    if (CanGoNextPage)
                    {
                        // The preview applies the page to a copy with a new id, so _currentTask is
                        // untouched until navigation. If Apply sets the copy to null, the summary
                        // is left as it was. Any exception from Apply or from building the summary
                        // clears the text.
                        var copyTask = _currentTask.GetCopyWithNewId();
                        _curPage.Apply(ref copyTask);
                        if(copyTask != null)
                            UpdateScheduleHelp(copyTask);
                    }
                    else
                    {
                        SummaryTextBlock.Text = string.Empty;
                    }
                        
                    
                }
                catch
                {
                    SummaryTextBlock.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Chooses the summary builder by runtime type, and the first match wins; any other task
        /// type leaves the summary text unchanged.
        /// </summary>
        private void UpdateScheduleHelp(ScheduledTask task)
        {
            var onceOnlyTask = task as ScheduledOnceOnlyTask;
            if (onceOnlyTask != null)
            {
                UpdateOnceOnlyScheduleSummary(onceOnlyTask);
                return;
            }

            var everyDayTask = task as ScheduledEveryDayTask;
            if (everyDayTask != null)
            {
                UpdateEveryDayScheduleSummary(everyDayTask);
                return;
            }

            var everyWeekTask = task as ScheduledEveryWeekTask;
            if (everyWeekTask != null)
            {
                UpdateEveryWeekScheduleSummary(everyWeekTask);
                return;
            }

            var everyMonthTask = task as ScheduledEveryMonthTask;
            if (everyMonthTask != null)
            {
                UpdateEveryMonthScheduleSummary(everyMonthTask);
                return;
            }

            var intervalTask = task as ScheduledByIntervalTask;
            if (intervalTask != null)
            {
                UpdateByIntervalScheduleSummary(intervalTask);
            }
        }

        private void UpdateOnceOnlyScheduleSummary(ScheduledOnceOnlyTask task)
        {
            var vm = new OnceOnlyScheduleVm(task);
            SummaryTextBlock.Text = vm.Description;

        }

        private void UpdateEveryDayScheduleSummary(ScheduledEveryDayTask task)
        {
            var vm = new EveryDayScheduleVm(task);
            // DayInterval 1 uses the every-day template with only the start time; any other
            // interval, e.g. 3, uses the generic template with the view model's description.
            if (task.DayInterval == 1)
                SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.EveryDayRepeatInterval, DateToString(vm.StartTime));
            else
            {
                SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.RepeatInterval,
                                                      DateToString(vm.StartTime), vm.Description);
            }
        }

        private void UpdateEveryWeekScheduleSummary(ScheduledEveryWeekTask task)
        {
            var days = task.GetDaysList();
            // For example, WeekInterval 1 with all 7 days reads as every day, while WeekInterval 2
            // with 7 days or WeekInterval 1 with 5 days uses the generic template.
            bool isEveryDayTask = task.WeekInterval == 1 && days.Count == 7;

            var vm = new EveryWeekScheduleVm(task);

            if (isEveryDayTask)
                SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.EveryDayRepeatInterval,
                                                      DateToString(vm.StartTime));
            else
                SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.RepeatInterval,
                                                      DateToString(vm.StartTime), vm.Description);
        }

        private void UpdateEveryMonthScheduleSummary(ScheduledEveryMonthTask task)
        {
            var vm = new EveryMonthScheduleVm(task);

            string monthDescr = vm.MonthsDescription;
            string daysDescr = vm.DaysDescription;
            // All 12 months with all 31 days read as every day; all 12 months with fewer days use
            // MonthRepeatInterval2 with the view model's description.
            if (task.GetMonthList().Count == 12)
            {
                if (task.GetDaysList().Count == 31)
                    SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.EveryDayRepeatInterval,
                                                          DateToString(vm.StartTime));
                else
                    SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval2,
                                                          DateToString(vm.StartTime), vm.Description);
            }
            else
            {
                // With a subset of months, two null descriptions use MonthRepeatInterval2. A
                // non-null month description uses MonthRepeatInterval1 with the text after the
                // first colon of each description, and periods in the days part become spaces;
                // "M:x" and "D:y." give "xy ". When only the days description is non-null, no
                // branch matches and the previous summary stays.
                if (monthDescr == null && daysDescr == null)
                    SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval2,
                                                          DateToString(vm.StartTime), vm.Description);
                else if (monthDescr != null)
                    SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval1,
                                                          DateToString(vm.StartTime),
                                                          (monthDescr.Split(':'))[1] + 
                                                          daysDescr.Split(':')[1].Replace('.', ' '));
            }
        }

        private void UpdateByIntervalScheduleSummary(ScheduledByIntervalTask task)
        {
            var vm = new ByIntervalScheduleVm(task);
            // Intervals of 60 and 3600 seconds get fixed every-minute and every-hour phrases; any
            // other value, e.g. 300, uses RepeatInterval with the view model's description.
            switch (task.IntervalS)
            {
                case 60:
                    SummaryTextBlock.Text =
                        string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval2,
                                      DateToString(vm.StartTime), Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.EveryMinute);
                    break;
                case 3600:
                    SummaryTextBlock.Text =
                        string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.MonthRepeatInterval2,
                                      DateToString(vm.StartTime), Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.EveryHour);
                    break;
                default:
                    SummaryTextBlock.Text = string.Format(Localization.Strings.Configurator.ScheduleWizardFolder.ScheduleWizard.RepeatInterval,
                                                          DateToString(vm.StartTime), vm.Description);
                    return;
            }
        }

        private string DateToString(DateTime date)
        {
            // Current-culture short date and short time joined by a space.
            return date.ToShortDateString() + " " + date.ToShortTimeString();
        }

        #endregion

        #region Actions

        private void bPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (_curStage > 0)
            {
                // Page input is written back only when the page is valid, so an incomplete page's
                // edits are dropped instead of copied into _currentTask.
                if(CanGoNextPage)
                    _curPage.Apply(ref _currentTask);

                // _curStage changes before SetStage because a page's Initialize may set
                // CanGoNextPage, which uses _curStage to choose between the Next and Finish
                // buttons.
                _curStage--;
                SetStage(_stagesList[_curStage]);
                SummaryTextBlock.Visibility = _curStage > 0 ? 
                    Visibility.Visible : Visibility.Hidden;
            }
        }

        private void bNext_Click(object sender, RoutedEventArgs e)
        {
            if (_curStage < _stagesList.Count - 1)
            {
                // Next is enabled only through CanGoNextPage, so the page is applied here without
                // another validity check.
                _curPage.Apply(ref _currentTask);
                _curStage++;
                SetStage(_stagesList[_curStage]);
                SummaryTextBlock.Visibility = _curStage > 0 ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void bFinish_Click(object sender, RoutedEventArgs e)
        {
            // The last page is applied before the working copy becomes Result.
            _curPage.Apply(ref _currentTask);
            _resultTask = _currentTask;
            Close();
        }

        /// <summary>
        /// Null unless Finish was clicked; otherwise it is the edited working copy, not the task
        /// passed to the constructor.
        /// </summary>
        public ScheduledTask Result
        {
            get { return _resultTask; }
        }

        #endregion
    }
}
