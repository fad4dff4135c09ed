/*
 * Builds a weekly recording-schedule editor with seven day rows. Each row has a context menu that
 * fills the day with one status or copies another day into it. A clickable legend sets the
 * ActiveStatus of every row. On the first Loaded with a RecordingScheduleVm DataContext, the
 * starting week is read and the control builds its own WeekIntervals, which each row change writes
 * into. That object and the control itself are handed to the view model. An hour-label grid is
 * rebuilt on load and resize, and Dispose detaches the row handlers and disposes the selectors.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK.Themes;
using Localization.Strings.Configurator;

namespace Configurator.TabCameras.TabArchive
{
    /// <summary>
    /// Interaction logic for RecordingSchedule.xaml
    /// </summary>
    public partial class RecordingSchedule: IDisposable
    {        

        #region Fileds

        /// <summary>
        /// Legend borders, one per status in the order Initialize builds them; pnl_MouseDown
        /// recolours them to mark the chosen status.
        /// </summary>
        private List<Border> borders = new List<Border>();
        /// <summary>
        /// Status picked in the legend; it is compared when the legend is built and replaced on
        /// each legend click.
        /// </summary>
        protected SelectedStatus selectedStatus;
        /// <summary>
        /// The seven day rows, with list index 0 to 6 matching each row's Tag and the WeekIntervals
        /// day index.
        /// </summary>
        private List<DayActiveIntervalSelector> days = new List<DayActiveIntervalSelector>();

        /// <summary>
        /// Week being edited; it is handed to the view model in OnLoaded and updated in place by
        /// dayActiveIntervalSelector_OnChanged, and set to null by Dispose.
        /// </summary>
        private WeekIntervals _resultSheduleWeekIntervals;

        #endregion //Fileds

        #region Constructors

        public RecordingSchedule()
        {
            InitializeComponent();
            
            // Building waits for Loaded because the starting week is read from the DataContext
            // there.
            Loaded += OnLoaded;
        }

        #endregion
        #region Private methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as RecordingScheduleVm;
            if (vm == null)
                return;
            // The handler stays attached until a RecordingScheduleVm DataContext is found, so a
            // Loaded without one is retried on the next load. Detaching here keeps a later reload
            // from adding a second set of rows, menus and legend entries.
            Loaded -= OnLoaded;
            var weekIntervals = vm.InitialWeekIntervals;
            Initialize(weekIntervals);
            // The view model gets the same object that row changes write into, so it sees edits
            // without a separate copy-back step.
            vm.ResultSheduleWeekIntervals = _resultSheduleWeekIntervals;
            vm.RecordingScheduleView = this;

        }
        /// <summary>
        /// Maps the three menu and legend statuses to localized labels; any other status gives an
        /// empty string.
        /// </summary>
        private string GetStringBySelectedStatus(SelectedStatus selectedStatus)
        {
            switch (selectedStatus)
            {
                case SelectedStatus.Active:
                    return RecordingShedule.RecordAlways;
                case SelectedStatus.ActiveOnlyMaxResolution:
                    return RecordingShedule.RecordByDetectionAndEvent;
                case SelectedStatus.Event:
                    return RecordingShedule.RecordByEvent;
                default:
                    return "";

            }
        }
        /// <summary>
        /// Fills seven day rows from weekIntervals, or from an all-Active default week when it is
        /// null, then builds each row's context menu and the status legend. Any exception is logged
        /// and stops the rest of the build, keeping whatever was already added.
        /// </summary>
        private void Initialize(WeekIntervals weekIntervals)
        {
            
            SetWidth();
            try
            {
                var statuses = new List<SelectedStatus>
                {
                    SelectedStatus.Active,
                    SelectedStatus.ActiveOnlyMaxResolution,
                    SelectedStatus.Event
                };
                if (weekIntervals == null)
                {
                    _resultSheduleWeekIntervals = new WeekIntervals();

                    // i runs from 0 to 6, and GetDay(i), GetTranscriptionByIndex(i) and the Tag
                    // all use that same index.
                    for (int i = 0; i < 7; i++)
                    {
                        DateTime standartDay = DayIntervals.StandartDay;
                        var dayActiveInterval = new DayActiveIntervalSelector();

                        _resultSheduleWeekIntervals.IsAllDaysOfWeekEqual = false;

                        var day = _resultSheduleWeekIntervals.GetDay(i);

                        int cnt = dayActiveInterval.Cnt;
                        // Without a starting week, each day is split into Cnt equal slices of its
                        // 1440 minutes, all Active. For example, a Cnt of 48 would give 30-minute
                        // slices, slice 0 from 0 to 30 and slice 47 from 1410 to 1440.
                        for (int j = 0; j < cnt; j++)
                        {
                            day.AddInterval(standartDay.AddMinutes(1440d * j / cnt),
                                standartDay.AddMinutes(1440d * (j + 1) / cnt), SelectedStatus.Active);
                        }
                        dayActiveInterval.DayTranscription =
                            DayActiveIntervalSelector.DaysTranscription.GetTranscriptionByIndex(i);
                        // A NaN width lets the row size to its container instead of taking a fixed
                        // width.
                        dayActiveInterval.Width = double.NaN;

                        // Tag carries the day index that dayActiveIntervalSelector_OnChanged uses
                        // to write the day back into the week.
                        dayActiveInterval.Tag = i;
                        // New rows start with Event as both their active and default status; a
                        // legend click later changes ActiveStatus for all rows.
                        dayActiveInterval.ActiveStatus = SelectedStatus.Event;
                        dayActiveInterval.DefaultStatus = SelectedStatus.Event;
                        dayActiveInterval.SelectedInterval = day;
                        days.Add(dayActiveInterval);

                        dayActiveInterval.OnChanged += dayActiveIntervalSelector_OnChanged;
                        DayActiveIntervalSelectorsPanel.Children.Add(dayActiveInterval);
                    }

                }
                else
                {
                    // The rows edit the object returned by DeepCopyHelper.DeepCopy, not the view
                    // model's InitialWeekIntervals object itself.
                    _resultSheduleWeekIntervals = DeepCopyHelper.DeepCopy(weekIntervals);

                    for (int i = 0; i < 7; i++)
                    {
                        var dayActiveInterval = new DayActiveIntervalSelector();
                        dayActiveInterval.DayTranscription =
                            DayActiveIntervalSelector.DaysTranscription.GetTranscriptionByIndex(i);
                        dayActiveInterval.Width = double.NaN;
                        dayActiveInterval.Tag = i;
                        dayActiveInterval.ActiveStatus = SelectedStatus.Event;
                        dayActiveInterval.DefaultStatus = SelectedStatus.Event;
                        dayActiveInterval.SelectedInterval = _resultSheduleWeekIntervals.GetDay(i);
                        days.Add(dayActiveInterval);
                        dayActiveInterval.OnChanged += dayActiveIntervalSelector_OnChanged;
                        DayActiveIntervalSelectorsPanel.Children.Add(dayActiveInterval);

                    }
                }
                // Each row's menu lists the three fill statuses, a separator, then seven
                // copy-from-day entries.
                for (int di = 0; di < 7; di++)
                {
                    List<Control> items = new List<Control>();
                    DayActiveIntervalSelector selector = days[di];
                    foreach (SelectedStatus selectedStatus in statuses)
                    {
                        MenuItem mi = new MenuItem();
                        mi.Padding = new Thickness(2);
                        mi.Foreground = StyleDictionary.DarkGrayBrush;
                        mi.FontSize = StyleDictionary.Configurator14FontSize;
                        mi.Header = GetStringBySelectedStatus(selectedStatus);
                        // Tag holds the row index, which the click handlers read back to find the
                        // day to overwrite.
                        mi.Tag = di;

                        // Per-iteration copy captured by the click handler, so each item applies
                        // its own status.
                        SelectedStatus status = selectedStatus;
                        mi.Click += (sender, e) =>
                        {
                            try
                            {
                                MenuItem appliedMenuItem = GUIcommon.FindAncestor<MenuItem>(sender as DependencyObject);
                                if (appliedMenuItem != null)
                                {
                                    // Rebuilds the whole day as Cnt equal slices all set to the
                                    // clicked status, replacing the row's previous intervals;
                                    // since Tag was set to di, index names this same row.
                                    int index = (int)appliedMenuItem.Tag;
                                    DateTime standartDay = DayIntervals.StandartDay;
                                    DayIntervals newDay = new DayIntervals();
                                    int cnt = selector.Cnt;
                                    for (int j = 0; j < cnt; j++)
                                    {
                                        newDay.AddInterval(standartDay.AddMinutes(1440d * j / cnt),
                                            standartDay.AddMinutes(1440d * (j + 1) / cnt), status);
                                    }
                                    days[index].SelectedInterval = newDay;
                                }
                            }
                            catch (Exception exc)
                            {
                                exc.Log("fdidfkdflk");
                            }
                        };

                        items.Add(mi);

                    }

                    Separator sep = new Separator();
                    sep.Margin = new Thickness(5, 0, 2, 0);
                    items.Add(sep);
                    for (int i = 0; i < 7; i++)
                    {
                        // Copy of the loop counter for the closure; it is the source day of this
                        // copy entry.
                        int dayI = i;
                        MenuItem mi = new MenuItem();
                        mi.Padding = new Thickness(2);
                        mi.Foreground = StyleDictionary.DarkGrayBrush;
                        mi.FontSize = 14;

                        switch (i)
                        {
                            case 0:
                                mi.Header = RecordingShedule.CopyFrom0;
                                break;
                            case 1:
                                mi.Header = RecordingShedule.CopyFrom1;
                                break;
                            case 2:
                                mi.Header = RecordingShedule.CopyFrom2;
                                break;
                            case 3:
                                mi.Header = RecordingShedule.CopyFrom3;
                                break;
                            case 4:
                                mi.Header = RecordingShedule.CopyFrom4;
                                break;
                            case 5:
                                mi.Header = RecordingShedule.CopyFrom5;
                                break;
                            case 6:
                                mi.Header = RecordingShedule.CopyFrom6;
                                break;
                        }

                        mi.Tag = di;
                        // Copying a day onto itself is disabled.
                        if (dayI == di)
                            mi.IsEnabled = false;

                        mi.Click += (sender, e) =>
                        {

                            var tag = sender as DependencyObject;
                            if (tag != null)
                            {
                                MenuItem appliedMenuItem = GUIcommon.FindAncestor<MenuItem>(tag);
                                if (appliedMenuItem != null)
                                {
                                    // The target is the row that owns this menu, since its Tag is
                                    // di, and the source is dayI.
                                    int index = (int)appliedMenuItem.Tag;

                                    // The target day's existing DayIntervals is overwritten in
                                    // place with the source day's start times, end times and
                                    // statuses, then assigned back to the row.
                                    DayIntervals newDay = days[index].SelectedInterval;
                                    newDay.SetAllIntervals(days[dayI].SelectedInterval.GetAllFrom(),
                                        days[dayI].SelectedInterval.GetAllTo(),
                                        days[dayI].SelectedInterval.GetAllSelectedStatus());
                                    days[index].SelectedInterval = newDay;
                                }
                            }

                        };
                        items.Add(mi);

                    }
                    // Hands the row its eleven items: three statuses, one separator and seven copy
                    // entries.
                    selector.SetMenuItems(items);
                }

                // Builds the legend as one bordered swatch and label per status, with the current
                // selectedStatus bordered blue and the rest grey. The panel, rectangle and text
                // each carry the status in Tag, so a click on the panel maps back to it.
                foreach (SelectedStatus selectedStatus in statuses)
                {
                    Border border = new Border();
                    border.BorderThickness = new Thickness(1);
                    border.Tag = selectedStatus;
                    border.Padding = new Thickness(3);
                    border.CornerRadius = new CornerRadius(2);
                    if (this.selectedStatus == selectedStatus)
                        border.BorderBrush = StyleDictionary.BlueBrush;
                    else border.BorderBrush = StyleDictionary.DisabledGrayBrush;
                    border.Margin = new Thickness(0, 0, 20, 0);
                    borders.Add(border);
                    StackPanel innerPanel = new StackPanel();
                    innerPanel.Orientation = Orientation.Horizontal;
                    innerPanel.MouseDown += pnl_MouseDown;
                    innerPanel.Tag = selectedStatus;
                    innerPanel.Cursor = Cursors.Hand;
                    innerPanel.Margin = new Thickness(3);

                    Rectangle rectangle = new Rectangle();
                    rectangle.Width = 60;
                    rectangle.Fill = DayActiveIntervalSelector.GetColor(selectedStatus, false);
                    rectangle.Stroke = StyleDictionary.DisabledGrayBrush;
                    rectangle.Tag = selectedStatus;

                    TextBlock txtBlock = new TextBlock();
                    txtBlock.Margin = new Thickness(5, 0, 5, 0);
                    txtBlock.Style = StyleDictionary.BodyTextTextBlockStyle;
                    txtBlock.TextAlignment = TextAlignment.Center;
                    txtBlock.VerticalAlignment = VerticalAlignment.Center;
                    txtBlock.Text = GetStringBySelectedStatus(selectedStatus);
                    txtBlock.Tag = selectedStatus;
                    innerPanel.Children.Add(rectangle);
                    innerPanel.Children.Add(txtBlock);
                    border.Child = innerPanel;
                    LegendPanel.Children.Add(border);

                }
            }
            catch (Exception exception)
            {
                exception.Log ("trtrgffdskdfldfk");
            }
        }
        #endregion //Private methods

        #region Methods

        #region Event_handlers
        /// <summary>
        /// Sizes the control to the primary screen width less 80 units, so 1920 gives 1840; a
        /// screen width of 80 or less leaves Width untouched.
        /// </summary>
        private void SetWidth()
        {
            try
            {
                if (SystemParameters.PrimaryScreenWidth - 80 > 0)
                {
                    Width = SystemParameters.PrimaryScreenWidth - 80;

                }
            }
            catch (Exception e)
            {
                e.Log("Fail read SystemParameters PrimaryScreenWidth");
            }

        }
        /// <summary>
        /// Writes a changed row's SelectedInterval into the week at the row's Tag index, and does
        /// nothing once Dispose has cleared the week.
        /// </summary>
        private void dayActiveIntervalSelector_OnChanged(object sender, EventArgs e)
        {
            if (sender is DayActiveIntervalSelector)
            {
                if(_resultSheduleWeekIntervals!=null)
                _resultSheduleWeekIntervals.SetInterval((int)((FrameworkElement)(sender as DayActiveIntervalSelector)).Tag,
                    (sender as DayActiveIntervalSelector).SelectedInterval);
            }

        }
        /// <summary>
        /// Legend click: finds the border whose status matches the clicked panel's Tag, marks it
        /// blue, stores the status and pushes it as ActiveStatus to every day row. All other
        /// borders turn grey.
        /// </summary>
        private void pnl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                foreach (Border border in borders)
                {
                    if (border.Tag is SelectedStatus && ((SelectedStatus)border.Tag) ==
                        (SelectedStatus)((FrameworkElement)sender).Tag)
                    {
                        selectedStatus = (SelectedStatus)border.Tag;
                        border.BorderBrush = StyleDictionary.BlueBrush;
                        {
                            foreach (DayActiveIntervalSelector dayActiveIntervalSelector in days)
                            {
                                dayActiveIntervalSelector.ActiveStatus = selectedStatus;

                            }
                        }
                    }
                    else border.BorderBrush = StyleDictionary.DisabledGrayBrush;
                }
            }
        }
        private void guardTimeGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateGuardTimeGrid();
        }
        /// <summary>
        /// Rebuilds the hour labels: under 300 units wide gives 3 columns, under 600 gives 6, and
        /// otherwise 12. Label i is StandartDay plus 24*i/Columns hours, so 12 columns step by two
        /// hours and 3 columns by eight. Children are cleared first so repeated resizes do not pile
        /// up labels.
        /// </summary>
        private void UpdateGuardTimeGrid()
        {

            GuardTimeGrid.Children.Clear();
            if (GuardTimeGrid.ActualWidth < 300)
            {
                GuardTimeGrid.Columns = 3;
            }
            else if (GuardTimeGrid.ActualWidth < 600)
            {
                GuardTimeGrid.Columns = 6;
            }
            else
            {
                GuardTimeGrid.Columns = 12;
            }
            for (int i = 0; i < GuardTimeGrid.Columns; i++)
            {
                TextBlock txtBlock = new TextBlock
                {
                    Text = DayIntervals.StandartDay.AddHours(24d * i / GuardTimeGrid.Columns).ToString("HH:mm"),
                    Style = StyleDictionary.SmallBodyTextTextBlockStyle,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center
                };
                GuardTimeGrid.Children.Add(txtBlock);
            }
        }

        #endregion //Event_handlers
        #endregion //Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the labels once the grid has an actual width, and the size-change handlers
            // rebuild them afterwards.
            UpdateGuardTimeGrid();
        }

        /// <summary>
        /// The finalizer runs the same cleanup as an explicit Dispose.
        /// </summary>
        ~RecordingSchedule()
        {
            Dispose();
        }

        /// <summary>
        /// Detaches the change handler from each row before disposing it, empties both lists, and
        /// clears the week so that later change events are ignored. Errors are logged, not thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if(days !=null)
                {
                    foreach (DayActiveIntervalSelector dayActiveIntervalSelector in days)
                    {
                        dayActiveIntervalSelector.OnChanged -= dayActiveIntervalSelector_OnChanged;
                        dayActiveIntervalSelector.Dispose();
                    }
                    days.Clear();
                }

                if (borders != null)
                    borders.Clear();
                this._resultSheduleWeekIntervals = null;
            }
            catch (Exception e)
            {
                e.Log("sdfofdodfdp0p");
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateGuardTimeGrid();
        }
    }


    /// <summary>
    /// Shows the element only when the fourth value is false and recording is not on detection, or
    /// is on event, or the camera is fisheye. The fisheye flag is read only when more than two
    /// values are supplied.
    /// </summary>
    internal class RecordParamsToSliderVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                bool recordOnDetection = (bool)values[0];
                bool recordOnEvent = (bool)values[1];
                bool isFisheye = false;
                if (values.Length > 2)
                    isFisheye = (bool)values[2];
                // For example, detection true, event false, fisheye false and fourth value false
                // give Collapsed, while detection false with a false fourth value gives Visible.
                return (
                    !(bool)values[3] &&
                    (!recordOnDetection ||
                    recordOnEvent ||
                    isFisheye)) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                // Any short value array or non-bool entry ends up here and hides the element.
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The converter is one-way only, so converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
