/*
 * Turns report samples into semicolon-separated text for the CSV report form. The output has a
 * header row and then one row per sample.
 */
using System;
using System.Text;

using Gardalor.ScheduledReports;

internal class CsvReportPresenter
{
    private const int RowCapacity = 30;
    public ScheduledReportType ScheduledReportForm => ScheduledReportType.Csv;

    public string GetReportPresentation(IScheduledReportSettings settings, ReportData scheduledReportData) => BuildCsv(scheduledReportData);

    public string GetDescription(IScheduledReportSettings settings) => ReportSummaryBuilder.GetSummary(settings);

    private static string BuildCsv(ReportData data)
    {
        // The capacity assumes about 30 characters per row. With no samples it is 0, and the
        // result is only the header.
        StringBuilder builder = new StringBuilder(RowCapacity * data.Samples.Count);
        builder.AppendLine("From;To;In;Out");
        foreach (CountSample sample in data.Samples)
        {
            DateTime from = sample.StartTime;
            // One second is taken off the end so rows do not share a boundary: a 10:00–11:00 slot
            // prints as 10:00:00 to 10:59:59.
            DateTime to = sample.EndTime - TimeSpan.FromSeconds(1.0);
            builder.AppendLine(from.ToLocalTime().ToString("G") + ";" + to.ToLocalTime().ToString("G") + ";" + sample.EnterCount + ";" + sample.ExitCount);
        }
        return builder.ToString();
    }
}
