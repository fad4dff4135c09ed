/*
 * Generates one scheduled people-counting report for a fixed source. Archive data is read through
 * PeopleCountingReportReader and kept in _reportData, together with the settings it was read for,
 * so a later call with equal settings skips the read. The data is then sent to the HTML table, CSV
 * or chart presenter according to the report type. Each result is paired with the same summary
 * text.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.ReportResults;
using CommonTools.ScheduledReports;
using PeopleCounting.Common;

public sealed class ScheduledReportGenerator
{
    private readonly PeopleCountingReportReader _reportReader;
    private readonly ReportBuilder _htmlBuilder;
    private readonly ChartReportPresenter _chartPresenter;
    private readonly CsvReportPresenter _csvPresenter;
    /// <summary>
    /// Settings of the last completed call. GenerateReportAsync compares them with the new settings
    /// to decide whether _reportData can be reused.
    /// </summary>
    private IScheduledReportSettings _lastSettings;
    private ReportData _reportData;

    public ScheduledReportGenerator(IArchiveEventsReader archiveReader, Guid sourceId)
    {
        _reportReader = new PeopleCountingReportReader(archiveReader, sourceId);
        _htmlBuilder = new ReportBuilder();
        _chartPresenter = new ChartReportPresenter();
        _csvPresenter = new CsvReportPresenter();
    }

    public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token)
    {
        // Data is read again only when the settings differ from the previous call's. Otherwise the
        // cached _reportData is used unchanged.
        if (!reportSettings.Equals(_lastSettings))
        {
            _reportData = await _reportReader.ReadDataAsync(reportSettings, token);
        }
        // This check also runs when the cached data was reused, so a cancelled token throws even
        // without a read.
        token.ThrowIfCancellationRequested();
        // A new settings object built from the argument is stored, not the caller's reference. It
        // is stored after the cancellation check: if a call is cancelled after a read,
        // _lastSettings keeps its older value, so the next call reads again. The cast throws for
        // settings of any other class.
        _lastSettings = new PeopleCountingScheduledReportSettings((PeopleCountingScheduledReportSettings) reportSettings);
        string summary = ReportSummaryBuilder.GetSummary(reportSettings);
        switch (reportSettings.ScheduledReportType)
        {
            case ScheduledReportType.Table:
            {
                string htmlTable = _htmlBuilder.GetReportPresentation(reportSettings, _reportData);
                return new HtmlTableReportResult(htmlTable, summary);
            }
            case ScheduledReportType.Csv:
                string csv = _csvPresenter.GetReportPresentation(reportSettings, _reportData);
                return new CsvReportResult(csv, summary);
            case ScheduledReportType.Chart:
            {
                Bitmap bitmap = _chartPresenter.GetReportPresentation(reportSettings, _reportData);
                // The bitmap is turned into raw pixel data. Its bytes, size, stride and bits per
                // pixel are passed separately to ChartReportResult.
                ImageData imageData = ChartImageConverter.ToImageData(bitmap, default(DateTime));
                string reportHead = _chartPresenter.GetReportHead(reportSettings, _reportData);
                return new ChartReportResult(imageData.Data, new Size(imageData.Width, imageData.Height), imageData.Stride, imageData.BitsPerPixel, summary, reportHead);
            }
            default:
                // Report types other than table, CSV and chart are rejected.
                throw new ArgumentOutOfRangeException("ScheduledReportType", reportSettings.ScheduledReportType, "Not supported report form");
        }
    }
}
