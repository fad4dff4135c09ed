namespace Gardalor.ScheduledReports.ReportResults
{
    /// <summary>
    /// A scheduled report made as an HTML table, with the summary that heads it.
    /// </summary>
    public class HtmlTableReportResult : IScheduledReportResult
    {
        public HtmlTableReportResult(string html, string resultSummary)
        {
            Html = html;
            ResultSummary = resultSummary;
        }

        public string Html { get; }

        public string ResultSummary { get; }

        public ScheduledReportType ReportType => ScheduledReportType.Table;
    }
}
