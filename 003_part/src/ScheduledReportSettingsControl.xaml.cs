/*
 * Checks an aggregation interval against a report period, and provides a settings control that
 * turns a unit chosen in a combo box and a count into PeopleCountingScheduledReportSettings.
 * Changing the count, the combo selection or the report period raises PropertyChanged for
 * IntervalValidationResult and then SettingsChanged. Reading IntervalValidationResult reruns the
 * validator on the current inputs. GetReportSettings converts the same inputs into a TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor.ScheduledReports;
using CommonTools.ScheduledReports;
using GUISDK;
using GUISDK.Validators;
using PeopleCounting.Common;
using Strings = Localization.Strings.Plugins.PeopleCounting;
using ValidationResult = GUISDK.Validators.ValidationResult;

internal class IntervalValidator
{
    /// <summary>
    /// Parses the count text, scales both periods to TimeSpans, and returns the first error: bad
    /// text, an interval longer than the report, a zero interval, or too many chart points.
    /// Otherwise it returns Ok with an empty message.
    /// </summary>
    public ValidationResult GetValidationResult(PeriodType repPeriodType, int repPeriodCount, PeriodType aggrPeriodType, string aggrPeriodCountSt)
    {
        TimeSpan aggrPeriod;
        try
        {
            var aggrPeriodCoef = PeriodHelper.GetPeriodLength(aggrPeriodType);
            aggrPeriod = PeriodHelper.ScaleTimeSpan(uint.Parse(aggrPeriodCountSt), aggrPeriodCoef);
        }
        catch (Exception)
        {
            // Any parse or scaling failure ends here. Null or empty text gives the empty-interval
            // message; anything else, such as "-1" or letters, gives the general value error.
            return string.IsNullOrEmpty(aggrPeriodCountSt) ?
                new ValidationResult(ValidationStatus.Error, Strings.GUI.EmptyIntervalError) :
                new ValidationResult(ValidationStatus.Error, Strings.GUI.ValueError);
        }

        TimeSpan reportPeriod;
        try
        {
            var reportPeriodCoef = PeriodHelper.GetPeriodLength(repPeriodType);
            reportPeriod = PeriodHelper.ScaleTimeSpan((uint)(repPeriodCount), reportPeriodCoef);
        }
        catch (Exception)
        {
            // A report period that cannot be scaled counts as zero, so any nonzero interval then
            // fails the longer-than-report check.
            reportPeriod = TimeSpan.Zero;
        }

        if (aggrPeriod > reportPeriod)
        {
            return new ValidationResult(ValidationStatus.Error, Strings.GUI.IntervalMoreThanReportPeriodError);
        }

        // Also reached when both periods are zero, because 0 > 0 is false in the check above.
        if (aggrPeriod == TimeSpan.Zero) return new ValidationResult(ValidationStatus.Error, Strings.GUI.ValueError);

        // Holds true only when both periods are nonzero.
        var isAggrPeriodZero = aggrPeriod != TimeSpan.Zero && reportPeriod != TimeSpan.Zero;
        // Number of chart points the report would produce. A 99-day report with a 1-day interval
        // gives 99 points; with a 1-hour interval it gives 2376.
        var valueCount = reportPeriod.TotalSeconds / aggrPeriod.TotalSeconds;
        var isValueCountGreaterThanMax = valueCount > PeopleCountingScheduledReportSettings.MaxValueCountOnChart;
        var isAggrPeriodZeroAndValueCountGreaterThanMax = isAggrPeriodZero && isValueCountGreaterThanMax;
        if (isAggrPeriodZeroAndValueCountGreaterThanMax)
            return new ValidationResult(ValidationStatus.Error, Strings.GUI.IntervalLessThanReportPeriodError);

        return new ValidationResult(ValidationStatus.Ok, String.Empty);
    }
}

/// <summary>
/// Interaction logic for ScheduledReportSettingsControl.xaml
/// </summary>
public partial class PeopleCountingReportSettingsControl : IScheduledReportSettingsControl, INotifyPropertyChanged
{
    /// <summary>
    /// The interval validator has no state and is called only from IntervalValidationResult.
    /// </summary>
    private readonly IntervalValidator _viewModel;
    /// <summary>
    /// Report period count and unit, replaced by SetReportPeriod.
    /// </summary>
    private int _reportPeriodCount;
    private PeriodType _reportPeriodType;
    private uint _aggregateTimeSpan;

    public ValidationResult IntervalValidationResult
    {
        get
        {
            // Requires periodComboBox to have a selection; the value is recomputed on every read.
            var cmbIntervalSelectedItem = (PeriodType)periodComboBox.SelectedValue;
            return 
                _viewModel.GetValidationResult(_reportPeriodType, _reportPeriodCount, cmbIntervalSelectedItem, AggregateTimeSpanCount.ToString());
        }
    }

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly IEnumerable<PeriodType> _allPeriodTypes = (PeriodType[])Enum.GetValues(typeof(PeriodType));
    public IEnumerable<PeriodType> PeriodTypes
    {
        get { return _allPeriodTypes; }
    }

    public PeopleCountingReportSettingsControl(IScheduledReportSettings settings)
    {
        // Capability is assigned before the XAML loads.
        Capability = new PeopleCountingReportCapability();
        InitializeComponent();
        _viewModel = new IntervalValidator();
        // Defaults of 99 days and a 1-day interval apply until SetReportPeriod is called.
        _reportPeriodCount = 99;
        _reportPeriodType = PeriodType.Day;
        AggregateTimeSpanCount = 1;
        periodComboBox.SelectedItem = PeriodType.Day;
        // Settings of any other type keep the defaults. Otherwise the stored aggregate period is
        // split back into a count and a unit.
        var peopleCountingSettings = settings as PeopleCountingScheduledReportSettings;
        if (peopleCountingSettings == null) return;
        AggregateTimeSpanCount = PeriodHelper.GetPeriodCount(peopleCountingSettings.AgregatePeriod);
        periodComboBox.SelectedItem = PeriodHelper.GetPeriodType(peopleCountingSettings.AgregatePeriod);

    }

    public event Action<IScheduledReportCapability> CapabilityChanged;
    public event Action SettingsChanged;

    public IScheduledReportCapability Capability { get; }

    public IScheduledReportSettings GetReportSettings()
    {
        TimeSpan timeSpanCount;
        try
        {
            var cmbIntervalSelectedItem = (PeriodType)periodComboBox.SelectedValue;
            TimeSpan coef = PeriodHelper.GetPeriodLength(cmbIntervalSelectedItem);
            // The count scales the selected unit's length, so 3 with Hour gives three hours. Any
            // failure produces a zero period instead of throwing.
            timeSpanCount = PeriodHelper.ScaleTimeSpan(AggregateTimeSpanCount, coef);
        }
        catch (Exception)
        {
            timeSpanCount = TimeSpan.Zero;
        }

        var settings = new PeopleCountingScheduledReportSettings(timeSpanCount);
        return settings;
    }

    private void NumericPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        var txt = sender as TextBox;
        if (txt == null) return;
        // Blocks a zero typed at the start of the text, so counts never begin with 0. Only the
        // last typed character must be a digit.
        if (e.Text == "0" && txt.CaretIndex == 0) e.Handled = true;
        if (!Char.IsDigit(e.Text, e.Text.Length - 1)) e.Handled = true;
    }

    void CmbIntervalSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Changing the unit revalidates the interval.
        OnPropertyChanged(nameof(IntervalValidationResult));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        // Every property change also raises SettingsChanged, so the host re-reads the
        // validation result.
        OnValidationChanged();
    }

    private void OnValidationChanged()
    {
        SettingsChanged?.Invoke();
    }

    public uint AggregateTimeSpanCount
    {
        get { return _aggregateTimeSpan; }
        set
        {
            // Only real changes notify. Each change raises SettingsChanged twice, once per
            // property name.
            if (_aggregateTimeSpan != value)
            {
                _aggregateTimeSpan = value;
                OnPropertyChanged(nameof(IntervalValidationResult));
                OnPropertyChanged(nameof(AggregateTimeSpanCount));
            }
        }
    }

    public void SetReportPeriod(int count, PeriodType type)
    {
        // Updates the report period without touching the interval, then revalidates.
        _reportPeriodCount = count;
        _reportPeriodType = type;

        OnPropertyChanged(nameof(IntervalValidationResult));
    }

}
