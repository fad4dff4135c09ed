using System.Collections.Generic;
using Gardalor.ScheduledReports;

namespace AutoVPRSPlugin
{
    /// <summary>
    /// The scheduled reports that the plate analysts make: an HTML table and a CSV file (missing from the repository,
    /// written from its callers: 029's report settings and the analysts that generate the reports in 043).
    /// </summary>
    public class PlateScheduledReportCapability : IScheduledReportCapability
    {
        public IEnumerable<ScheduledReportType> AvailableReportTypes { get; } = new[] { ScheduledReportType.Table, ScheduledReportType.Csv };
    }
}
