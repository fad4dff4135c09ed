/*
 * Holds the filters for one heat map report and turns them into archive query options. The copy
 * constructor gives the new object its own DaysOfWeek and ChannelIds lists, and BuildQueryOptions
 * adds the hour window and weekday comparisons.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Analysis.TrackerNS;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Archiving;

public class HeatMapParameters
{
    /// <summary>
    /// Channel currently being queried; HeatMapCalculator overwrites it while iterating ChannelIds.
    /// </summary>
    public Guid ChannelId;
    public DateTime FromTime;
    public DateTime ToTime;
    public int FromHour;
    public int ToHour;
    public int MinimumDuration;
    public int MaximumDuration;
    public List<Object> DaysOfWeek;
    public List<Guid> ChannelIds;

    public HeatMapParameters(HeatMapParameters reportParams)
    {
        ChannelId = reportParams.ChannelId;
        FromTime = reportParams.FromTime;
        ToTime = reportParams.ToTime;
        FromHour = reportParams.FromHour;
        ToHour = reportParams.ToHour;
        MinimumDuration = reportParams.MinimumDuration;
        MaximumDuration = reportParams.MaximumDuration;
        if (reportParams.DaysOfWeek != null)
        {
            DaysOfWeek = new List<object>(reportParams.DaysOfWeek);
        }
        if (reportParams.ChannelIds != null)
        {
            ChannelIds = new List<Guid>(reportParams.ChannelIds);
        }
    }

    public HeatMapParameters() { }

    public RawQueryOptions BuildQueryOptions()
    {
        RawQueryOptions result = new RawQueryOptions();
        // The hour window is added in every case, even when DaysOfWeek is null.
        result.AddComparison((int)PredefinedFieldIds.EventTime, ArchiveDbDataComparisonTypes.FromStarttime, FromHour);
        result.AddComparison((int)PredefinedFieldIds.EventTime, ArchiveDbDataComparisonTypes.ToStarttime, ToHour);

        List<int> ids = new List<int>();
        List<ArchiveDbDataComparisonTypes> comps = new List<ArchiveDbDataComparisonTypes>();

        if (DaysOfWeek == null)
        {
            return result;
        }

        // An empty list adds one NotEqual comparison of the user id field against the face
        // detector user instead of any per-day comparison.
        if (DaysOfWeek.Count == 0)
        {
            result.AddComparison((int) RecordFields.UserId, ArchiveDbDataComparisonTypes.NotEqual, (int) SystemEventUsers.FaceDetectors);
            return result;
        }

        // Otherwise each day is paired with the user id field and NotEqual, so the three lists
        // line up element by element.
        for (int i = 0; i < DaysOfWeek.Count; i++)
        {
            ids.Add((int) RecordFields.UserId);
            comps.Add(ArchiveDbDataComparisonTypes.NotEqual);
        }

        result.AddComparison(ids, comps, DaysOfWeek);

        return result;
    }
}
