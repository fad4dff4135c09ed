/*
 * Builds an HTML report of people-counting samples: a summary of total entries and exits, followed
 * by a table of time slots grouped by local calendar date. GetReportPresentation converts the
 * samples and passes them to GenerateReportAsTxt, which writes the header and then the body into
 * one StringBuilder. The header opens the table and writes its column row, and the body writes one
 * row per slot and closes the table, so the two must run in that order. Cell styles, colors and
 * localized labels come from static fields shared by both steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gardalor.ScheduledReports;
using Localization;

class ReportBuilder
{
    /// <summary>
    /// Initial buffer capacity per record: 24 records reserve 2400 characters, the builder grows
    /// beyond that as needed, and zero records start with an empty buffer.
    /// </summary>
    private const int StringBuilderSizePerRow = 100;
    private const string TdClose = "</td>";
    private const string TrClose = "</tr>";

    public ScheduledReportType ScheduledReportForm
    {
        // Always reports the table form.
        get { return ScheduledReportType.Table; }
    }

    public string GetReportPresentation(IScheduledReportSettings settings, ReportData scheduledReportData)
    {
        var records = scheduledReportData.Samples;
        // Each sample must be a TimeSlotCounts or convertible to one, otherwise the cast throws.
        var resultFile = GenerateReportAsTxt(records.Select(rec => (TimeSlotCounts)rec).ToList(), settings);
        return resultFile;
    }

    public string GetDescription(IScheduledReportSettings settings)
    {
        return ReportSummaryBuilder.GetSummary(settings);
    }

    private static string GenerateReportAsTxt(IReadOnlyCollection<TimeSlotCounts> records, IScheduledReportSettings settings)
    {
        var reportText = new System.Text.StringBuilder(StringBuilderSizePerRow * records.Count);

        BuildReportHeader(records, settings, reportText);
        BuildReportBody(records, reportText);

        return reportText.ToString();
    }

    private static void BuildReportHeader(IEnumerable<TimeSlotCounts> records, IScheduledReportSettings settings, System.Text.StringBuilder reportText)
    {
        // Only the two counts are written out; the period times are set on this sample but never
        // printed.
        var total = new CountSample
        {
            StartTime = settings.Period.StartTimeUtc,
            EndTime = settings.Period.EndTimeUtc,
            EnterCount = 0,
            ExitCount = 0
        };

        // Totals cover every record, so with no records both summary lines show 0.
        foreach (var record in records)
        {
            total.EnterCount += record.InCount;
            total.ExitCount += record.OutCount;
        }

        reportText.AppendLine("<font face=\"Open Sans\" color=\"black\">");

        reportText.AppendLine(string.Format("{0} {1}: <b>{2}</b><br>", _inLabel, _totalLabel, total.EnterCount));
        reportText.AppendLine(string.Format("{0} {1}: <b>{2}</b><p>", _outLabel, _totalLabel, total.ExitCount));
        // Closes the font tag opened above, before the table starts.
        reportText.Append(string.Format("</font>"));

        reportText.AppendLine(string.Format("<table cellspacing=0 style=\"border-collapse: collapse; border: 3px solid {0}; font-family : Open Sans\">", ReportColors.TableBorder()));

        reportText.Append(string.Format("<tr bgcolor={0} style=\"color:white\">", ReportColors.TableHeader()));

        // Five header cells in column order date, from, to, in, out, matching the cells written
        // for each row in BuildReportBody.
        reportText.AppendLine(string.Format("{0}{1}{2}", _headerCellStyle, Localization.Strings.Tracker.AutoSave.Date, TdClose)
            + string.Format("{0}{1}{2}", _headerCellStyle, _periodFrom, TdClose)
            + string.Format("{0}{1}{2}", _headerCellStyle, _periodTo, TdClose)
            + string.Format("{0}{1}{2}", _headerCellStyle, _inLabel, TdClose)
            + string.Format("{0}{1}{2}", _headerCellStyle, _outLabel, TdClose)
            + string.Format("{0}", TrClose)
        );
    }

    /// <summary>
    /// These labels and styles are computed once when the type initializes, so later changes to the
    /// localized strings or colors do not reach them.
    /// </summary>
    private static readonly string _headerCellStyle = String.Format("<td bgcolor={0} style=\"padding: 4px 12px; border: 2px solid {1}\">", ReportColors.TableHeader(), ReportColors.TableBorderLine());
    private static readonly string _periodFrom = Localization.Strings.Plugins.PeopleCounting.GUI.Report.FromLower;
    private static readonly string _periodTo = Localization.Strings.Plugins.PeopleCounting.GUI.Report.ToLower;
    /// <summary>
    /// The tag is left without its closing bracket so each row can append its own bgcolor attribute
    /// and then close it.
    /// </summary>
    private static readonly string _bodyCellStyle = String.Format("<td style=\"padding: 4px 12px; border: 2px solid {0}\"", ReportColors.TableBorderLine());

    private static readonly string _outLabel = Localization.Strings.Tracker.AutoSave.Out;
    private static readonly string _inLabel = Localization.Strings.Tracker.AutoSave.In;
    private static readonly string _totalLabel = Localization.Strings.Plugins.PeopleCounting.GUI.Report.Total;

    private static void BuildReportBody(IEnumerable<TimeSlotCounts> records, System.Text.StringBuilder reportText)
    {
        var map = GroupByDate(records);
        // The stripe flag alternates per row across the whole table and is not reset at a new
        // date, so colors keep alternating over date boundaries.
        var evenRow = true;
        
        foreach (var date in map)
        {
            // Заполняем каждую дату
            for (var i = 0; i < date.Value.Count; i++)
            {
                var elem = date.Value[i];

                var cellColor = evenRow ? ReportColors.ColorCellWhiteOne() : ReportColors.ColorCellGrayOne();
                // The merged date cell always stays white, whatever the stripe of its first row.
                var dateColor = ReportColors.ColorCellWhiteOne();

                // Only the first row of a date gets the date cell, spanning all that date's rows:
                // a date with 3 slots gets rowspan 3, and the next two rows start directly with
                // their time cells.
                var dateCell = i == 0 ? string.Format("<td bgcolor={0} style=\"padding: 4px 12px; vertical-align:top; border: 2px solid {1}\" rowspan=\"{2}\">{3:d}{4}", 
                    dateColor, ReportColors.TableBorderLine(), date.Value.Count, date.Key, TdClose) : "";

                reportText.Append("<tr>" + dateCell);
                // The end is shown one second early, so a slot from 10:00:00 to 11:00:00 reads
                // 10:59:59 as an inclusive end time.
                reportText.Append(string.Format("{0} bgcolor={1}>{2:T}{3}", _bodyCellStyle, cellColor, elem.Start.ToLocalTime(), TdClose) +
                   string.Format("{0} bgcolor={1}>{2:T}{3}", _bodyCellStyle, cellColor, (elem.End - TimeSpan.FromSeconds(1)).ToLocalTime(), TdClose)
                                  );

                reportText.AppendLine(string.Format("{0} bgcolor={1}>{2}{3}", _bodyCellStyle, cellColor, elem.InCount, TdClose)
                + string.Format("{0} bgcolor={1}>{2}{3}", _bodyCellStyle, cellColor, elem.OutCount, TdClose)
                + TrClose);

                evenRow = !evenRow;
            }
        }
        // Closes the table opened by BuildReportHeader; with no records, the table holds only the
        // header row.
        reportText.AppendLine("</table>");
    }

    private static Dictionary<DateTime, List<TimeSlotCounts>> GroupByDate(IEnumerable<TimeSlotCounts> records)
    {
        var map = new Dictionary<DateTime, List<TimeSlotCounts>>();

        foreach (var elem in records)
        {
            // Grouping uses the local date of the slot start, so a slot starting at 23:00 and
            // ending after midnight is listed under the earlier date.
            var date = elem.Start.ToLocalTime().Date;
            // Stores a copy with both ends already converted to local time.
            var newRecord = new TimeSlotCounts(elem.Start.ToLocalTime(), elem.End.ToLocalTime(), elem.InCount, elem.OutCount);

            // No sorting is done here, so within each date the rows keep the order in which the
            // records arrive.
            if (map.ContainsKey(date)) map[date].Add(newRecord);
            else map[date] = new List<TimeSlotCounts> { newRecord };
        }

        return map;
    }
}
