/*
 * Builds the data for an activity report. For each device it reads archived activity monitoring
 * events, 1000 per page, from the report start up to its end. Events of zones in the report become
 * time marks, and after each added mark the zone recomputes its intervals. calculateGraphData then
 * turns each zone's intervals into step-graph points, with each zone on its own pair of levels.
 * Cancellation is checked before every archive query.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding;
using ActivityMonitoring.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using ActivityMonitoring.Common;
using GUISDK.Reports;


class ActivityReportBuilder
{
    public static ActivityReportData BuildGraphHandler(ActivityReportState reportState, IArchiveEventsReader archiveEventsReader, IReportBuildingContext reportBuildingContext)
    {
        DateTime dateTimeFrom = reportState.DateTimeFrom;
        DateTime dateTimeTo = reportState.DateTimeTo;
        List<ReportZone> zones = reportState.Zones;
        List<Guid> devices = reportState.Devices;         

        ActivityReportData td = new ActivityReportData(zones, dateTimeFrom, dateTimeTo);

        foreach (Guid device in devices)
        {
            // Devices are queried one at a time, so the offset and page start always refer to one
            // device's event stream.
            List<Guid> liDevice = new List<Guid>() { device };
            var selectedDevices = liDevice.ToSelectedItemsStrict();

            int countGetRecord;

            DateTime dtTmp = dateTimeFrom;
            int offset = 0;

            // Paging continues while a full page of 1000 comes back. An empty page changes neither
            // offset nor dtTmp and ends the loop.
            do
            {
                SpecialEventsSearchParams epars = new SpecialEventsSearchParams(
                    selectedChannels: selectedDevices,
                    selectedEventTypeId: typeof(ActivityMonitoringReportEvent).GUID,
                    selectedCategories: SelectedItems<EventCategories>.CreateAll(),
                    startTime: dtTmp,
                    finishTime: dateTimeTo,
                    isSearchFromBegin: true,
                    offset: offset,
                    limit: 1000,
                    comment: null,
                    queryOptions: null);

                reportBuildingContext.ThrowIfCancellationRequested();

                FindSpecialEventsResult res = archiveEventsReader.FindSpecialEvents(epars);

                IArchiveEvent[] events = res.Events;

                foreach (IArchiveEvent iAEvent in events)
                {
                    // Every returned raw event is cast to ActivityMonitoringReportEvent, the type
                    // the search filters on.
                    ActivityMonitoringReportEvent aEvent = (ActivityMonitoringReportEvent)iAEvent.RawEvent;

                    if (td.Zones.ContainsKey(aEvent.ZoneId))
                    {
                        // Marks are stored in local time, and the graph range is converted to
                        // local time below to match.
                        ActivityTimeMark tmt = new ActivityTimeMark 
                        { 
                            Time = aEvent.EventTime.ToLocalTime(), 
                            ActivityState = (Activity)aEvent.ZoneActivity
                        };

                        td.Zones[aEvent.ZoneId].TimeMarks.Add(tmt);
                        td.Zones[aEvent.ZoneId].UpdateIntervals();
                    }
                    // The next page starts at the last event's time and skips the events of that
                    // time that were read already.
                    offset = aEvent.EventTime == dtTmp ? offset + 1 : 1;
                    // Example: a page that ends with three events at 10:00:05 leaves offset 3 and
                    // dtTmp 10:00:05 for the next query. Events of unknown zones also move this
                    // position forward.
                    dtTmp = aEvent.EventTime;
                }
                countGetRecord = events.Count();
            }
            while (countGetRecord == 1000);
        }          
        // Graph points are computed once, after all devices have added their marks.
        calculateGraphData(td);

        return td;
    }

    /// <summary>
    /// Zone number i (0-based, in dictionary order) draws at level 2i when idle and 2i+1 when
    /// active. Points are appended gap first, then intervals, with no sorting by time.
    /// </summary>
    private static void calculateGraphData(ActivityReportData td)
    {
        DateTime dateTimeFrom = td.DateTimeFrom.ToLocalTime();
        DateTime dateTimeTo = td.DateTimeTo.ToLocalTime();

        int index = 0;

        foreach (Guid k in td.Zones.Keys)
        {
            ZoneActivityData ld = td.Zones[k];
            ld.GraphPoints.Clear();

            if (ld.Intervals.Count > 0)
            {
                ActivityInterval fdp = ld.Intervals[0];
                // A low segment fills a gap of more than 30 s before the first interval. For
                // example, a range from 10:00:00 with a first start at 10:00:40 adds low points at
                // both times.
                if ((fdp.Start - dateTimeFrom).TotalSeconds > 30)
                {
                    ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(dateTimeFrom, index * 2));
                    ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(fdp.Start, index * 2));
                }

                ActivityInterval last = ld.Intervals.Last();
                // When the last interval is open, its End is MaxValue and the difference is
                // negative, so no tail is added; the interval itself is drawn to the range end
                // below.
                if ((dateTimeTo - last.End).TotalSeconds > 30)
                {
                    // The tail starts 4 s after the end, past the interval's own falling edge at
                    // End + 3 s.
                    ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(last.End + new TimeSpan(0, 0, 0, 4), index * 2));
                    ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(dateTimeTo, index * 2));
                }
            }
            else
            {
                ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(dateTimeFrom, index * 2));
                ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(dateTimeTo, index * 2));
            }


            foreach (ActivityInterval ia in ld.Intervals)
            {
                // Each interval gives four points a second apart so that no two share a time. For
                // zone 1 with 10:00:00–10:05:00 they are (10:00:00,2), (10:00:01,3), (10:05:02,3)
                // and (10:05:03,2).
                ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(ia.Start, index * 2));
                ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(ia.Start + new TimeSpan(0, 0, 0, 1), 1 + index * 2));
                // An interval still open (End == DateTime.MaxValue) is drawn up to the end of the range.
                DateTime end = ia.End == DateTime.MaxValue ? dateTimeTo : ia.End;
                ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(end + new TimeSpan(0, 0, 0, 2), 1 + index * 2));
                ld.GraphPoints.Add(new KeyValuePair<DateTime, int>(end + new TimeSpan(0, 0, 0, 3), index * 2));
            }

            index++;
        }
    }



}
