using System;
using Gardalor;
using Gardalor.GUI.Reports;
using GUISDK.Reports;

/// <summary>
/// The activity report of the activity analyst's zones (attached to the analyst, as the plug-ins' reports are): the
/// zones and days chosen in its settings, the zones' activity read from the archive's report events
/// (ActivityReportBuilder) drawn by its presentation, which saves it to Excel (ActivityReportExporter).
/// </summary>
[ReportLocalizedName("Plugins.ActivityMonitoring.PluginName")]
[ReportAttachToPlugin("C1E048A3-362B-4902-B588-51EA50A4B497")]
class ActivityReport : BasePluginReport<ActivityReportState>
{
    /// <summary>The activity analyst's id (the same as the attach attribute's).</summary>
    internal static readonly Guid AnalystId = new Guid("C1E048A3-362B-4902-B588-51EA50A4B497");

    private ActivityReportViewModel _viewModel;
    // The views, kept as their hosts take them.
    private object _settingsControl;
    private object _presentationControl;

    public override Guid PluginId
    {
        get { return AnalystId; }
    }

    public override object GetSettingsControl()
    {
        return _settingsControl;
    }

    public override object GetPresentationControl()
    {
        return _presentationControl;
    }

    public override void Initialize(IPluginClientToolSet pluginClientToolSet, IPluginReportSettings pluginReportSettings, Gardalor.GUI.IFullScreenController fullScreenController)
    {
        base.Initialize(pluginClientToolSet, pluginReportSettings, fullScreenController);
        _viewModel = new ActivityReportViewModel(pluginClientToolSet.ConfigReader);
        _settingsControl = new ActivityReportSettingsView { DataContext = _viewModel };
        _presentationControl = new ActivityReportView(_viewModel);
    }

    protected override bool IsInvalidInputParams(out ReportBuildingException exception)
    {
        exception = null;
        if (!_viewModel.Zones.Exists(z => z.IsChecked))
            exception = new ReportBuildingException(Localization.LocalizationManager.Instance.Translate("GUI.Report.MessageNoZones"));
        else if (_viewModel.DateFrom.Date > _viewModel.DateTo.Date)
            exception = new ReportBuildingException(Localization.LocalizationManager.Instance.Translate("GUI.Report.MessageWrongTime"));
        return exception != null;
    }

    protected override ActivityReportState CreateReportState()
    {
        return _viewModel.CreateReportState();
    }

    protected override void BuildReportInBackgroundThread(ActivityReportState reportState, IReportBuildingContext reportBuildingContext)
    {
        var data = ActivityReportBuilder.BuildGraphHandler(reportState, PluginClientToolSet.ArchiveEventsReader, reportBuildingContext);
        reportBuildingContext.InvokeUiSync(() => _viewModel.ShowReport(data));
    }
}
