/*
 * Hosts the report filter editor and hands report settings back to the caller by delegating to its
 * view model, while exposing the capability object it was constructed with.
 */
using System;
using System.Windows.Controls;
using Gardalor.ScheduledReports;
using CommonTools.ScheduledReports;

namespace PlateRecognition.Client.Configurator.ScheduledReports;

internal partial class ScheduledReportSettingsControl : IScheduledReportSettingsControl
{
    private readonly ScheduledReportSettingsEditorVm _viewModel;
    public event Action<IScheduledReportCapability>? CapabilityChanged;

    public IScheduledReportCapability Capability { get; }

    public ScheduledReportSettingsControl(ScheduledReportSettingsEditorVm viewModel, IScheduledReportCapability scheduledReportCapability)
    {
        Capability = scheduledReportCapability;
        InitializeComponent();

        _viewModel = viewModel;
        // DataContext is set after InitializeComponent, so the XAML bindings resolve against the
        // supplied view model.
        DataContext = viewModel;
    }

    public event Action ? SettingsChanged;

    public IScheduledReportSettings GetReportSettings() => _viewModel.GetReportSettings();

    /// <summary>
    /// The requested period is ignored; only groups and directions are edited here.
    /// </summary>
    public void SetReportPeriod(int count, PeriodType type) { }
}
