/*
 * Produces scheduled plate reports: ScheduledReportGenerator reads event data through
 * PlateScheduledReportReader, keeps it together with the settings used, and passes it to the HTML
 * table or CSV presenter chosen by the report type. ReportSummaryHelper builds the HTML summary
 * line describing the period; it serves as the result's summary and is also used by the
 * presenters' GetDescription. The generator holds the last data and settings in fields, so one
 * instance acts as a single-entry cache between calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Gardalor.Archiving;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.ReportResults;

using AutoVPRSPlugin;

using CommonTools.ScheduledReports;

using PlateRecognition;

internal static class ReportSummaryHelper
{
    public static string GetSummary(IScheduledReportSettings settings)
    {
        var periodFromName = "";

        // Period types other than minute, hour or day leave the unit word empty.
        switch (PeriodHelper.GetPeriodType(settings.Period.PeriodLength))
        {
            case PeriodType.Minute:
                periodFromName = Localization.Strings.Common.Action.MinutesLower;
                break;
            case PeriodType.Hour:
                periodFromName = Localization.Strings.Common.Action.HoursLower;
                break;
            case PeriodType.Day:
                periodFromName = Localization.Strings.Common.Action.DaysLower;
                break;
        }

        // The end is shown one minute early, so a period ending at 12:00 is displayed as ending at
        // 11:59.
        var toTime = settings.Period.EndTimeUtc - TimeSpan.FromMinutes(1);
        var periodFrom = PeriodHelper.GetPeriodCount(settings.Period.PeriodLength);
        return $"<font face=\"Open Sans\" color=\"black\"><b>{Localization.Strings.AutoVPRSPlugin.Plugin.Name}.</b>\n" +
               $"{Localization.Strings.AutoVPRSPlugin.Reports.AutoVPRSForTheLast} {periodFrom} {periodFromName} " +
               $"{Localization.Strings.Plugins.PeopleCounting.GUI.Report.FromLower} {settings.Period.StartTimeUtc.ToLocalTime():g} {Localization.Strings.Plugins.PeopleCounting.GUI.Report.ToLower} {toTime.ToLocalTime():g}</font>\n";
    }
}

internal sealed class ScheduledReportGenerator
{
    private IScheduledReportSettings _lastSettings;
    private PlateScheduledReportData _scheduledReportData;
    private readonly PlateScheduledReportReader _plateDataSource;
    private readonly CsvReportPresenter _csvReporter;
    private readonly HtmlReportPresenter _htmlTableReporter;

    public ScheduledReportGenerator(IArchiveEventsReader archiveReader, CarDatabaseProvider carDatabaseProvider, Guid pluginId)
    {
        _plateDataSource = new PlateScheduledReportReader(archiveReader, carDatabaseProvider, pluginId);
        _csvReporter = new CsvReportPresenter();
        _htmlTableReporter = new HtmlReportPresenter();
    }

    public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token)
    {
        // When the settings equal those of the previous call, the previously read data is reused
        // and no read happens.
        if (!reportSettings.Equals(_lastSettings))
        {
            _scheduledReportData = await _plateDataSource.ReadDataAsync(reportSettings, token);
        }

        // Stored as a new PlateScheduledReportSettings built from the passed settings; the cast
        // throws if the settings are of another type.
        _lastSettings = new PlateScheduledReportSettings((PlateScheduledReportSettings)reportSettings);

        var summary = ReportSummaryHelper.GetSummary(reportSettings);
        var scheduledReportForm = reportSettings.ScheduledReportType;

        // Cancellation is checked once more after the data read and before rendering.
        token.ThrowIfCancellationRequested();

        switch (scheduledReportForm)
        {
            case ScheduledReportType.Table:
                return new HtmlTableReportResult(_htmlTableReporter.GetReportPresentation(reportSettings, _scheduledReportData), summary);
            case ScheduledReportType.Csv:
                return new CsvReportResult(_csvReporter.GetReportPresentation(reportSettings, _scheduledReportData), summary);
            default:
                throw new ArgumentOutOfRangeException(nameof(ScheduledReportType), scheduledReportForm, "Not supported report form");
        }
    }
}
