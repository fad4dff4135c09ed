using System.Collections.Generic;
using Gardalor.ScheduledReports;

/// <summary>
/// The forms a people-counting scheduled report comes in: a table, a chart and a CSV file.
/// </summary>
public class PeopleCountingReportCapability : IScheduledReportCapability
{
    public IEnumerable<ScheduledReportType> AvailableReportTypes { get; } =
        new[] { ScheduledReportType.Table, ScheduledReportType.Chart, ScheduledReportType.Csv };
}
