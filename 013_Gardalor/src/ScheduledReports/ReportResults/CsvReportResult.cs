namespace Gardalor.ScheduledReports.ReportResults
{
    /// <summary>
    /// A scheduled report made as CSV text, with its summary.
    /// </summary>
    public class CsvReportResult : IScheduledReportResult
    {
        public CsvReportResult(string csv, string resultSummary)
        {
            Csv = csv;
            ResultSummary = resultSummary;
        }

        public string Csv { get; }

        public string ResultSummary { get; }

        public ScheduledReportType ReportType => ScheduledReportType.Csv;
    }
}
