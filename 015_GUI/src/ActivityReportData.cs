/*
 * Holds the report range and each zone's activity keyed by zone id; zones start empty under their
 * report names, and GetActivityTime sums a zone's interval lengths.
 */
using Gardalor;
using System;
using System.Collections.Generic;

class ActivityReportData
{
    public DateTime DateTimeFrom;
    public DateTime DateTimeTo;

    public Dictionary<Guid, ZoneActivityData> Zones = new Dictionary<Guid, ZoneActivityData>();


    /// <summary>
    /// Zone ids must be unique, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    public ActivityReportData(List<ReportZone> zones, DateTime dateTimeFrom, DateTime dateTimeTo)        
    {
        DateTimeFrom = dateTimeFrom;
        DateTimeTo = dateTimeTo;

        for (int i = 0; i < zones.Count; i++)
        {
            ZoneActivityData liZone = new ZoneActivityData{ Name = zones[i].Name };               
            Zones.Add(zones[i].Id, liZone);
        }
    }
            
    /// <summary>
    /// Gives zero for an unknown key. Open intervals count up to t2, so t2 must be non-null when
    /// any interval is open. Interval lengths are not clipped to t1 or t2.
    /// </summary>
    public TimeSpan GetActivityTime(Guid key, DateTime? t1, DateTime? t2)
    {
        TimeSpan resSpan = new TimeSpan();
        foreach (Guid k in Zones.Keys)
        {
            if (k == key)
            {
                foreach (ActivityInterval ia in Zones[k].Intervals)
                {
                    if (ia.End == DateTime.MaxValue)
                    {
                        resSpan += (t2 - ia.Start).Value;
                    }
                    else
                    {
                        resSpan += ia.End - ia.Start;
                    }
                }
                break;
            }
        }

        return resSpan;
    }

}
