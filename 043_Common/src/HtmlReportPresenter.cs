/*
 * Builds an HTML report of recognized plates: a localized header naming the selected car groups
 * and the event count, then a table whose rows are grouped by local calendar date.
 * GenerateReportAsTxtDetail writes the header and then the body into one StringBuilder, so the
 * table opened in AddReportHeader is closed only at the end of AddReportBody. GroupedRightPlates
 * converts each event time to local time before grouping, so both the date cell and the per-row
 * time show local values. Plate text, names and group names are HTML-encoded before they are
 * inserted.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Gardalor.Events;
using Gardalor.ScheduledReports;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Core.Events;
using PlateRecognition;
using PlateRecognition.Common;

internal class HtmlReportPresenter
{
    /// <summary>
    /// Estimated characters per event row; each body row carries six styled cells, so this is much
    /// larger than the CSV estimate.
    /// </summary>
    private const int CapacityRowsPerReportEntry = 200;
    private const string Tr = "</tr>";
    private const string Td = "</td>";
    private static readonly string PlateText = Localization.Strings.AutoVPRSPlugin.Archive.CarPlateText;
    private static readonly string Groups = Localization.Strings.AutoVPRSPlugin.Archive.Groups;
    private static readonly string Lfp = Localization.Strings.AutoVPRSPlugin.Archive.Lfp;
    private static readonly string Direction = Localization.Strings.AutoVPRSPlugin.Archive.Direction;
    private static readonly string Tdtopblack = $"<td bgcolor={RMRes.ColorBlack()} style=\"padding: 4px 12px; border: 2px solid {RMRes.ColorWhite()}\">";
    /// <summary>
    /// The tag is left without its closing '&gt;' so each body cell can append its own bgcolor
    /// attribute before closing it.
    /// </summary>
    private static readonly string Tdblack = $"<td style=\"padding: 4px 12px; border: 2px solid {RMRes.ColorWhite()}\"";

    public ScheduledReportType ScheduledReportForm => ScheduledReportType.Table;

    public string GetReportPresentation(IScheduledReportSettings settings, PlateScheduledReportData scheduledReportData)
    {
        return GenerateReportAsTxtDetail(scheduledReportData, settings);
    }

    public string GetDescription(IScheduledReportSettings settings)
    {
        return ReportSummaryHelper.GetSummary(settings);
    }

    private static string GenerateReportAsTxtDetail(PlateScheduledReportData plateScheduledReportData, IScheduledReportSettings settings)
    {
        // The cast requires the settings to be PlateScheduledReportSettings; any other
        // implementation throws InvalidCastException here.
        var autoVprsReportSettingsParams = (PlateScheduledReportSettings)settings;

        var stringBuilder = new StringBuilder(CapacityRowsPerReportEntry * plateScheduledReportData.EventsList.Count);

        AddReportHeader(plateScheduledReportData, stringBuilder, autoVprsReportSettingsParams);
        AddReportBody(plateScheduledReportData, stringBuilder);

        return stringBuilder.ToString();
    }

    private static void AddReportHeader(PlateScheduledReportData plateScheduledReportData, StringBuilder stringBuilder, PlateScheduledReportSettings autoVprsReportSettings)
    {
        var rowPlateRecognizedEventExportEventsTotalByPeriod = plateScheduledReportData.EventsList.Count;

        stringBuilder.AppendLine(@"<font face=""Open Sans"" color=""black"">");
        stringBuilder.Append($@"{Localization.Strings.AutoVPRSPlugin.Reports.PlatesTotal}");
        // Only the label depends on the group count: one group takes the singular form, two or
        // more take the plural, and with no groups neither a label nor any names are written.
        if (autoVprsReportSettings.Groups.Count == 1)
        {
            stringBuilder.Append($@"{Localization.Strings.AutoVPRSPlugin.Reports.FromGroup}");
        }
        else if (autoVprsReportSettings.Groups.Count > 1)
        {
            stringBuilder.Append($@"{Localization.Strings.AutoVPRSPlugin.Reports.FromGroups}");
        }

        // Names are quoted and separated by commas, with none after the last; for example, groups
        // Staff and Guests give "Staff", "Guests".
        for (var i = 0; i < autoVprsReportSettings.Groups.Count; i++)
        {
            stringBuilder.Append($"\"{WebUtility.HtmlEncode(autoVprsReportSettings.Groups[i].Name)}\"");
            if (i < autoVprsReportSettings.Groups.Count - 1)
            {
                stringBuilder.Append(", ");
            }
        }

        stringBuilder.AppendLine($@": <b>{rowPlateRecognizedEventExportEventsTotalByPeriod}</b><p>");
        stringBuilder.AppendLine($@"{Localization.Strings.FaceRecognitionPlugin.Reports.ReportNote}<p>");
        stringBuilder.Append(@"</font>");

        stringBuilder.AppendLine(
            $@"<table cellspacing=0 style=""border-collapse: collapse; border: 3px solid {RMRes.ColorTableBorder()}; font-family : Open Sans"">");

        // The six header cells match the six cells in each body row, counting the shared date
        // cell.
        stringBuilder.AppendLine($"<tr bgcolor={RMRes.ColorBlack()} style=\"color:white\">" +
                                 $"{Tdtopblack}{Localization.Strings.Tracker.AutoSave.Date}{Td}" +
                                 $"{Tdtopblack}{Localization.Strings.Tracker.AutoSave.Time}{Td}" +
                                 $"{Tdtopblack}{PlateText}{Td}" +
                                 $"{Tdtopblack}{Lfp}{Td}" +
                                 $"{Tdtopblack}{Groups}{Td}" +
                                 $"{Tdtopblack}{Direction}{Td}" +
                                 Tr);
    }

    private static void AddReportBody(PlateScheduledReportData plateScheduledReportData, StringBuilder stringBuilder)
    {
        var groupedRightPlates = GroupedRightPlates(plateScheduledReportData.EventsList);
        // The stripe flag keeps toggling across date groups, so shading alternates over the whole
        // table rather than restarting each day.
        var isWhite = true;
        foreach (var group in groupedRightPlates)
        {
            for (var i = 0; i < group.Value.Count; i++)
            {
                var colorRowMaker = isWhite ? RMRes.ColorMoveWhite() : RMRes.ColorMoveBlack();
                var colorRowMakerDate = RMRes.ColorMoveWhite();
                var plateRecognized = group.Value[i];
                var direction = EnumDescriptionUtils.GetEnumDescriptionFromIntValue(typeof(Directions), plateRecognized.Direction, LocalizationManager.LocManager).ToString();
                // Only the first row of a date group emits the date cell, with rowspan equal to
                // the group size; later rows omit it so their five cells line up under the spanned
                // column. For three events on one day, row 0 gets rowspan="3" and rows 1 and 2
                // start at the time cell.
                var sDate = i == 0 ? $"<td bgcolor={colorRowMakerDate} style=\"padding: 4px 12px; vertical-align:top; border: 2px solid {RMRes.ColorWhite()}\" rowspan=\"{group.Value.Count}\">{group.Key:d}{Td}" : "";

                stringBuilder.AppendLine(
                    $"<tr>" +
                    $"{sDate}" +
                    $"{Tdblack} bgcolor={colorRowMaker}>{plateRecognized.EventTime:T}{Td}" +
                    $"{Tdblack} bgcolor={colorRowMaker}>{WebUtility.HtmlEncode(plateRecognized.PlateText)}{Td}" +
                    $"{Tdblack} bgcolor={colorRowMaker}>{WebUtility.HtmlEncode(plateRecognized.FirstName)} {WebUtility.HtmlEncode(plateRecognized.LastName)}{Td}" +
                    $"{Tdblack} bgcolor={colorRowMaker}>{WebUtility.HtmlEncode(plateRecognized.Groups?.ToString())}{Td}" +
                    $"{Tdblack} bgcolor={colorRowMaker}>{direction}{Td}" +
                    Tr);
                isWhite = !isWhite;
            }
        }

        stringBuilder.AppendLine("</table>");
    }

    /// <summary>
    /// Groups events by the local date of their event time, building a new PlateRecognizedEvent for
    /// each one whose time is already local and whose other listed fields are taken from the source
    /// event.
    /// </summary>
    private static Dictionary<DateTime, List<PlateRecognizedEvent>> GroupedRightPlates(IEnumerable<PlateRecognizedEvent> events)
    {
        var eventsByDate = new Dictionary<DateTime, List<PlateRecognizedEvent>>();
        foreach (var eventi in events)
        {
            var date = eventi.EventTime.ToLocalTime().Date;
            var newEvent = new PlateRecognizedEvent(eventi.PlateText, eventi.PlateTextFormat, eventi.EventTime.ToLocalTime(),
                eventi.L, eventi.T, eventi.R, eventi.B, eventi.Speed, eventi.Reliability, eventi.Direction)
            {
                FirstName = eventi.FirstName,
                LastName = eventi.LastName,
                AdditionalInfo = eventi.AdditionalInfo,
                CarBrand = eventi.CarBrand,
                CarColor = eventi.CarColor,
                Groups = eventi.Groups,
                Patronymic = eventi.Patronymic,
                Comment = eventi.Comment,
                CatalogId = eventi.CatalogId,
                IsIdentified = eventi.IsIdentified
            };

            // Events keep their input order within each date list.
            if (eventsByDate.ContainsKey(date))
            {
                eventsByDate[date].Add(newEvent);
            }
            else
            {
                eventsByDate[date] = new List<PlateRecognizedEvent>
                {
                    newEvent
                };
            }
        }
        return eventsByDate;
    }
}
