using System;
using System.Collections.Generic;

/// <summary>
/// What the activity report is built for: the time range, the channels and the zones.
/// </summary>
class ActivityReportState
{
    public DateTime DateTimeFrom;
    public DateTime DateTimeTo;
    public List<Guid> Devices = new List<Guid>();
    public List<ReportZone> Zones = new List<ReportZone>();
}

/// <summary>A zone chosen for the report.</summary>
class ReportZone
{
    public Guid Id;
    public string Name;
}
