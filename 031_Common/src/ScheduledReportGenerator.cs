/*
 * Builds scheduled face-recognition reports as an HTML table or as CSV text from face detection
 * events, each paired with an HTML summary of the report period. ScheduledReportGenerator reads
 * events through FaceReportDataReader and keeps them with a settings object built from the current
 * settings. It reads the events again only when the next call's settings do not equal that stored
 * object. It then passes the events to HtmlReportBuilder or TextReportBuilder according to the
 * report type. The HTML builder counts and drops unidentified events from its own list copy,
 * groups the rest by local day and writes one row per event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Archiving;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.ReportResults;
using CommonTools.ScheduledReports;
using FaceRecognition.Events;
using FaceRecognition.Settings;
using Localization;
using RectangleF = System.Windows.Rect;

internal sealed class ScheduledReportGenerator
{
    /// <summary>
    /// Cache key and cached data: _notificationEvents is reused by every call whose settings equal
    /// _lastSettings, so both builders receive the same ReportData instance.
    /// </summary>
    private IScheduledReportSettings _lastSettings;
    private ReportData _notificationEvents;
    private readonly FaceReportDataReader _reportDataProvider;
    private readonly HtmlReportBuilder _pdfHtmlReportPresentationBuilder;
    private readonly TextReportBuilder _csvReportPresentationBuilder;
    public ScheduledReportGenerator(IArchiveEventsReader archiveEventsReader, FaceRecognitionReportSource log, Guid databaseVersion)
    {
        _reportDataProvider = new FaceReportDataReader(archiveEventsReader, log, databaseVersion);
        _pdfHtmlReportPresentationBuilder = new HtmlReportBuilder();
        _csvReportPresentationBuilder = new TextReportBuilder();
    }

    public async Task<IScheduledReportResult> GenerateReportAsync(IScheduledReportSettings reportSettings, CancellationToken token)
    {
        // On the first call _lastSettings is null, so the result depends on how the settings
        // type's Equals treats null.
        if (!reportSettings.Equals(_lastSettings))
            _notificationEvents = await _reportDataProvider.ReadDataAsync(reportSettings, token);

        // The cast throws InvalidCastException for settings of any other type, and it runs only
        // after the data has already been read.
        _lastSettings = new FaceRecognitionScheduledReportSettings((FaceRecognitionScheduledReportSettings)reportSettings);
        var summary = ReportSummaryBuilder.GetSummary(reportSettings);
        var type = reportSettings.ScheduledReportType;
        // Cancellation is checked after the data read and the summary, but before either
        // presentation is built.
        token.ThrowIfCancellationRequested();
        switch (type)
        {
            case ScheduledReportType.Table:
            {
                var htmlPresentation = _pdfHtmlReportPresentationBuilder.GetReportPresentation(reportSettings, _notificationEvents);
                return new HtmlTableReportResult(htmlPresentation, summary);
            }

            case ScheduledReportType.Csv:
            {
                var csvPresentation = _csvReportPresentationBuilder.GetReportPresentation(reportSettings, _notificationEvents);
                return new CsvReportResult(csvPresentation, summary);
            }

            default:
                // Any report type other than Table or Csv ends in an exception rather than an
                // empty result.
                throw new ArgumentOutOfRangeException("ScheduledReportType", type, "Not supported report form");
        }
    }
}

/// <summary>
/// Holds the event list by reference, so a builder that removes items must work on its own copy, as
/// HtmlReportBuilder does.
/// </summary>
internal sealed class ReportData
{
    public Guid ChannelId { get; }
    public List<FaceDetectedNotifyEvent> Events { get; }

    public ReportData(Guid channelId, List<FaceDetectedNotifyEvent> faceDetectedNotifyEvents)
    {
        Events = faceDetectedNotifyEvents;
        ChannelId = channelId;
    }
}

internal class TextReportBuilder
{
    /// <summary>
    /// Used as an estimated characters-per-row figure for the initial StringBuilder capacity, not
    /// as a time; the builder still grows past it.
    /// </summary>
    private const int CsvTimeInSeconds = 30;
    public string GetReportPresentation(IScheduledReportSettings settings, ReportData scheduledReportData)
    {
        return GenerateCsv(scheduledReportData);
    }
    private static string GenerateCsv(ReportData faceFaceScheduledReportData)
    {
        // With 100 events the builder starts with capacity for 3000 characters.
        var builder = new System.Text.StringBuilder(CsvTimeInSeconds * faceFaceScheduledReportData.Events.Count);
        // Fields are separated by semicolons and every event is written, identified or not, unlike
        // the HTML table.
        builder.AppendLine("Time;Groups;Name");
        foreach (var faceDetectedNotifyEvent in faceFaceScheduledReportData.Events)
        {
            // Name order here is last, first, patronymic, while the HTML table writes first, last,
            // patronymic.
            builder.AppendLine(faceDetectedNotifyEvent.EventTime.ToLocalTime().ToString("G") + ";" + faceDetectedNotifyEvent.Groups + ";" + faceDetectedNotifyEvent.LastName + " " + faceDetectedNotifyEvent.FirstName + " " + faceDetectedNotifyEvent.Patronymic);
        }
        return builder.ToString();
    }
}

internal static class ReportSummaryBuilder
{

    public static string GetSummary(IScheduledReportSettings settings)
    {
        var titlePeriod = "";
        // Period types other than minute, hour or day leave titlePeriod empty, so the summary then
        // has no unit word.
        var measurementMeasure = PeriodHelper.GetPeriodType(settings.Period.PeriodLength);
        switch (measurementMeasure)
        {
            case PeriodType.Minute:
                titlePeriod = Strings.Common.Action.MinutesLower;
                break;
            case PeriodType.Hour:
                titlePeriod = Strings.Common.Action.HoursLower;
                break;
            case PeriodType.Day:
                titlePeriod = Strings.Common.Action.DaysLower;
                break;
        }
        // The shown end is one minute before the real end, so a period ending at 12:00 is
        // displayed as ending at 11:59.
        var endTime = settings.Period.EndTimeUtc - TimeSpan.FromMinutes(1);
        var periodValue = PeriodHelper.GetPeriodCount(settings.Period.PeriodLength);
        // Both times are converted to local time and printed in the short "g" format.
        return $"<font face=\"Open Sans\" color=\"black\"><b>{Strings.FaceRecognitionPlugin.ModuleName}.</b>\n\n" +
               $"{Strings.FaceRecognitionPlugin.Reports.FacesForThePast} {periodValue} {titlePeriod} " +
               $"{Strings.FaceRecognitionPlugin.Reports.FromLower} {settings.Period.StartTimeUtc.ToLocalTime():g} " +
               $"{Strings.FaceRecognitionPlugin.Reports.ToLower} {endTime.ToLocalTime():g}</font>\n";
    }
}


internal class HtmlReportBuilder
{
    /// <summary>
    /// Estimated characters per table row, used only for the initial StringBuilder capacity.
    /// </summary>
    private const int HtmlTimeInSeconds = 200;
    private const string Td = "</td>";
    private const string Tr = "</tr>";
    private static readonly string FirstTdStyle = $"<td bgcolor={ReportColors.TableHeader()} style=\"padding: 4px 12px; border: 2px solid {ReportColors.TableBorderLine()}\">";
    /// <summary>
    /// Deliberately left without the closing "&gt;", because each use appends a bgcolor attribute
    /// and then "&gt;".
    /// </summary>
    private static readonly string CellTdStyle = $"<td style=\"padding: 4px 12px; border: 2px solid {ReportColors.TableBorderLine()}\"";
    public string GetReportPresentation(IScheduledReportSettings settings, ReportData scheduledReportData)
    {
        return GenerateReportAsTxtDetail(scheduledReportData, settings);
    }

    private static string GenerateReportAsTxtDetail(ReportData faceFaceScheduledReportData, IScheduledReportSettings settings)
    {
        var faceSettings = (FaceRecognitionScheduledReportSettings)settings;
        // Works on a copy of the events, since the list is the one cached in
        // ScheduledReportGenerator for later reports with the same settings.
        faceFaceScheduledReportData = new ReportData(faceFaceScheduledReportData.ChannelId, new List<FaceDetectedNotifyEvent>(faceFaceScheduledReportData.Events));

        // Counts unidentified events and is passed on as totalUnCount to the header.
        var total1TCount = 0;
        var totalRecCount = 0;
        // Walks backwards so RemoveAt does not shift the indexes still to be visited; for
        // [unidentified A, identified B], B is counted at index 1, then A is counted and removed
        // at index 0.
        for (var index = faceFaceScheduledReportData.Events.Count - 1; index >= 0; index--)
        {
            if (faceFaceScheduledReportData.Events[index].IsIdentified)
            {
                totalRecCount++;
                continue;
            }
            total1TCount++;
            faceFaceScheduledReportData.Events.RemoveAt(index);
        }

        // Capacity is based only on the identified events that remain.
        var builder = new System.Text.StringBuilder(HtmlTimeInSeconds * faceFaceScheduledReportData.Events.Count);
        WriteHtmlReportHeader(builder, faceSettings, totalRecCount, total1TCount);
        WriteTable(faceFaceScheduledReportData, builder, faceSettings);
        return builder.ToString();
    }

    private static void WriteHtmlReportHeader(System.Text.StringBuilder builder, FaceRecognitionScheduledReportSettings faceSettings,
        int totalRecCount, int totalUnCount)
    {
        builder.AppendLine("<font face=\"Open Sans\" color=\"black\">");
        builder.Append($"{Strings.FaceRecognitionPlugin.Reports.TotalRec} ");

        // The group list is written only when showing recognized faces alone and at least one
        // group is set; otherwise the label goes straight to the count.
        if (faceSettings.ShowOnlyRecognizedFaces
            && faceSettings.Groups != null
            && faceSettings.Groups.Count > 0)
        {
            var faceGroups = faceSettings.Groups.Count == 1
                ? Strings.FaceRecognitionPlugin.Reports.FromGroup
                : Strings.FaceRecognitionPlugin.Reports.FromGroups;

            builder.Append($"{faceGroups} ");
            for (int i = 0; i < faceSettings.Groups.Count; i++)
            {
                // Each group name is HTML-encoded and quoted, with ", " between names but not
                // after the last.
                builder.Append($"\"{System.Net.WebUtility.HtmlEncode($"{faceSettings.Groups[i].Name}")}\"");
                if (i < faceSettings.Groups.Count - 1)
                    builder.Append($", ");
            }
        }
        builder.AppendLine($": <b>{totalRecCount}</b>");
        // The unknown-face count appears only when unrecognized faces are not excluded; its
        // asterisk refers to the footnote written after the table.
        if (!faceSettings.ShowOnlyRecognizedFaces)
        {
            builder.AppendLine($"<br>{Strings.FaceRecognitionPlugin.Reports.TotalUnk}<sup>*</sup>: <b>{totalUnCount}</b>");
        }
        builder.AppendLine($"<p>{Strings.FaceRecognitionPlugin.Reports.ReportNote}<p>");
        builder.Append("</font>");
        builder.AppendLine($"<table cellspacing=0 style=\"border-collapse: collapse; border: 3px solid {ReportColors.TableBorder()}; font-family : Open Sans\">");
        // Four header columns: date, time, name and groups, matching the cells written per row in
        // WriteTable.
        builder.AppendLine($"<tr bgcolor={ReportColors.TableHeader()} style=\"color:white\">"
            + $"{FirstTdStyle}{Strings.Tracker.AutoSave.Date}{Td}"
            + $"{FirstTdStyle}{Strings.Tracker.AutoSave.Time}{Td}"
            + $"{FirstTdStyle}{Strings.AutoVPRSPlugin.Archive.Lfp}{Td}"
            + $"{FirstTdStyle}{Strings.AutoVPRSPlugin.Archive.Groups}{Td}" + Tr);
    }

    private static void WriteTable(ReportData faceFaceScheduledReportData, System.Text.StringBuilder builder, FaceRecognitionScheduledReportSettings faceSettings)
    {
        var notificationEventDictionary = GroupNotificationsByDate(faceFaceScheduledReportData.Events);
        // The row shading alternates across the whole table and is not reset at the start of each
        // day.
        var bgcolorSwitch = true;
        foreach (var notificationEventPair in notificationEventDictionary)
        {
            var isFirstTime = true;
            foreach (var notificationEvent in notificationEventPair.Value)
            {
                var color = bgcolorSwitch ? ReportColors.ColorCellWhiteOne() : ReportColors.ColorCellGrayOne();
                var dateBgColor = ReportColors.ColorCellWhiteOne();
                // Only the first row of each day gets the date cell, with rowspan equal to that
                // day's event count; with three events on one day, the first row spans three rows
                // and the other two have three cells each.
                var styleColor = isFirstTime
                    ? ($"<td bgcolor={dateBgColor} style=\"padding: 4px 12px; vertical-align:top; border: 2px solid {ReportColors.TableBorderLine()}\" rowspan=\"{notificationEventPair.Value.Count}\">{notificationEventPair.Key:d}{Td}")
                    : "";
                // Name parts are joined before encoding, so markup characters in any part are
                // escaped.
                var faceName = System.Net.WebUtility.HtmlEncode(string.Format("{0} {1} {2}", notificationEvent.FirstName, notificationEvent.LastName, notificationEvent.Patronymic));
                var faceGroups = System.Net.WebUtility.HtmlEncode($"{notificationEvent.Groups}");
                builder.AppendLine("<tr>"
                    + styleColor
                    + $"{CellTdStyle} bgcolor={color}>{notificationEvent.EventTime.ToLocalTime():T}{Td}"
                    + $"{CellTdStyle} bgcolor={color}>{faceName}{Td}"
                    + $"{CellTdStyle} bgcolor={color}>{faceGroups}{Td}" +
                    Tr);
                bgcolorSwitch = !bgcolorSwitch;
                isFirstTime = false;
            }
        }
        builder.AppendLine("</table><br>");
        // Footnote is written under the same condition as the unknown count in the header.
        if (!faceSettings.ShowOnlyRecognizedFaces)
        {
            builder.AppendLine(
                $"<font face=\"Open Sans\" color=\"black\"><sup>*</sup> {Strings.FaceRecognitionPlugin.Reports.UnkCntNote}<br></font>");
        }
    }
    private static Dictionary<DateTime, List<FaceDetectedNotifyEvent>> GroupNotificationsByDate(IEnumerable<FaceDetectedNotifyEvent> notificationsQuery)
    {
        var resultDict = new Dictionary<DateTime, List<FaceDetectedNotifyEvent>>();
        foreach (var notification in notificationsQuery)
        {
            // Days are keyed by the local calendar date, so an event's day can differ from its UTC
            // date.
            var notiDay = notification.EventTime.ToLocalTime().Date;
            var boundingBox = new RectangleF(notification.FaceLeft, notification.FaceTop, notification.FaceWidth, notification.FaceHeight);
            // Each grouped event is a new object with the time already converted to local, built
            // from the face box and the other fields of the source event.
            var faceNotification = new FaceDetectedNotifyEvent(notification.EventTime.ToLocalTime(), notification.FaceId, notification.IsIdentified,
                    notification.LastName, notification.FirstName, notification.Patronymic, notification.Groups, boundingBox,
                    notification.BinaryIndex);

            // Adds to the existing list for that day, otherwise starts a new list with this event.
            if (resultDict.ContainsKey(notiDay))
            {
                resultDict[notiDay].Add(faceNotification);
                continue;
            }
            resultDict[notiDay] = new List<FaceDetectedNotifyEvent> { faceNotification };
        }
        return resultDict;
    }
}
