/*
 * Builds a people-counting report for one channel. It cuts the report period into back-to-back
 * windows of the aggregate length and turns archived counting events into one count sample per
 * window. ReadDataAsync takes the period and window length from the settings and hands them to
 * AggregateAsync. For each window, AggregateAsync runs two archive searches through
 * ReadFirstEventAsync and passes their results, with a baseline event carried between windows, to
 * GetAggrRec. Sample counts are differences between event counters, so the baseline must be kept
 * from window to window.
 */
using System;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;

internal sealed class PeopleCountingReportReader
{
    public Gardalor.Archiving.IArchiveEventsReader ArchiveEventsReader { get; }

    public System.Guid ChannelId { get; }

    public PeopleCountingReportReader(Gardalor.Archiving.IArchiveEventsReader archiveEventsReader, System.Guid channelId)
    {
        ArchiveEventsReader = archiveEventsReader;
        ChannelId = channelId;
    }

    public async System.Threading.Tasks.Task<ReportData> ReadDataAsync(Gardalor.ScheduledReports.IScheduledReportSettings settings, System.Threading.CancellationToken token)
    {
        // The cast throws InvalidCastException when settings are of any other type.
        var reportSettings = (PeopleCounting.Common.PeopleCountingScheduledReportSettings)settings;
        var result = await AggregateAsync(reportSettings.Period.StartTimeUtc, reportSettings.Period.EndTimeUtc, reportSettings.AgregatePeriod, ChannelId, token);

        return result;
    }

    private static readonly System.Guid PeopleCountingEventTypeId = typeof(Gardalor.Analysis.TrackerNS.PeopleCountingEvent).GUID;

    /// <summary>
    /// Returns the first found event's raw payload as a counting event. It returns null when the
    /// search result or its event list is null, or the list is empty. A raw event of another type
    /// makes the cast throw.
    /// </summary>
    public static Gardalor.Analysis.TrackerNS.PeopleCountingEvent GetCorrectResult(Gardalor.Archiving.FindSpecialEventsResult raceR)
    {
        Gardalor.Analysis.TrackerNS.PeopleCountingEvent result = null;
        if (raceR?.Events != null && raceR.Events.Count() > 0)
        {
            var first = raceR.Events[0];
            result = (Gardalor.Analysis.TrackerNS.PeopleCountingEvent)first.RawEvent;
        }
        return result;
    }

    private async System.Threading.Tasks.Task<ReportData> AggregateAsync(System.DateTime periodStart, System.DateTime periodEnd, System.TimeSpan aggregatePeriod, System.Guid channelId, System.Threading.CancellationToken cancellationToken)
    {
        var resultData = new ReportData();

        var adjustedStartTime = periodStart;
        // The first window is clamped to periodEnd, so a period shorter than one window still
        // yields one sample.
        var adjustedEndTime = AddPeriod(adjustedStartTime, aggregatePeriod);
        if (adjustedEndTime > periodEnd)
        {
            adjustedEndTime = periodEnd;
        }
        Gardalor.Analysis.TrackerNS.PeopleCountingEvent previousEvent = null;

        do
        {
            cancellationToken.ThrowIfCancellationRequested();

            var channels = new System.Collections.Generic.List<System.Guid> { channelId };
            // Before the first window, the baseline is the event found from the start of time up
            // to periodStart with fromBeginning false, or an all-zero event when none is found.
            if (previousEvent == null)
                previousEvent = await ReadFirstEventAsync(System.DateTime.MinValue, adjustedStartTime, channels, false) ?? new Gardalor.Analysis.TrackerNS.PeopleCountingEvent { InCount = 0, OutCount = 0 };

            var ev = await ReadFirstEventAsync(adjustedStartTime, adjustedEndTime, channels, true);
            var aggrEvent = await ReadFirstEventAsync(adjustedStartTime, adjustedEndTime, channels, false);

            var aggrRec = GetAggrRec(adjustedStartTime, adjustedEndTime, previousEvent, aggrEvent, ev);
            resultData.Samples.Add(aggrRec);

            // The baseline moves only when the window held an event, so empty windows keep the
            // older counters.
            if (aggrEvent != null)
            {
                previousEvent = aggrEvent;
            }

            // Windows advance by aggregatePeriod only while their end stays within periodEnd, so a
            // trailing partial window is dropped: 00:00 to 02:30 in one-hour steps gives 00–01 and
            // 01–02.
            adjustedStartTime = adjustedEndTime;
            adjustedEndTime = AddPeriod(adjustedEndTime, aggregatePeriod);
        }
        while (adjustedEndTime <= periodEnd);

        return resultData;
    }

    private async System.Threading.Tasks.Task<Gardalor.Analysis.TrackerNS.PeopleCountingEvent> ReadFirstEventAsync(System.DateTime startTime, System.DateTime endTime, System.Collections.Generic.List<System.Guid> channels, bool fromBeginning)
    {
        var searchParams = new Gardalor.Archiving.SpecialEventsSearchParams(
           Gardalor.Util.SelectedItemsStrict<System.Guid>.CreateStrictSelective(channels),
           PeopleCountingEventTypeId,
           Gardalor.Util.SelectedItems<Gardalor.RealTimeFrameProviding.EventCategories>.CreateAll(),
           startTime,
           endTime,
           fromBeginning,
           0,
           1,
           null,
           null
       );

        var raceR = await ArchiveEventsReader.FindSpecialEventsAsync(searchParams);
        var result = GetCorrectResult(raceR);

        return result;
    }

    private static System.DateTime AddPeriod(System.DateTime time, System.TimeSpan period)
    {
        return (time + period);
    }

    private static bool PcEventIsEmpty(Gardalor.Analysis.TrackerNS.PeopleCountingEvent ev)
    {
        var result = ev == null || ev.InCount == 0 && ev.OutCount == 0;
        return result;
    }

    private static CountSample GetAggrRec(System.DateTime startTime, System.DateTime endTime, Gardalor.Analysis.TrackerNS.PeopleCountingEvent ev1, Gardalor.Analysis.TrackerNS.PeopleCountingEvent ev2, Gardalor.Analysis.TrackerNS.PeopleCountingEvent evBeg)
    {
        var result = new CountSample
        {
            StartTime = startTime,
            EndTime = endTime
        };
        // Without a baseline or an event in the window, the sample keeps its default counts.
        if (ev1 == null || ev2 == null)
            return result;

        var inCount = ev2.InCount;
        var outCount = ev2.OutCount;
        // With an all-zero baseline, counters are taken relative to the fromBeginning true event:
        // evBeg InCount 3 and ev2 InCount 7 give 4. When the two searches return equal events,
        // each count is capped at 1.
        if (PcEventIsEmpty(ev1) && !PcEventIsEmpty(ev2))
        {
            if (ev2 != evBeg)
            {
                inCount = ev2.InCount - evBeg.InCount;
                outCount = ev2.OutCount - evBeg.OutCount;
            }
            else
            {
                inCount = Math.Min(ev2.InCount, 1);
                outCount = Math.Min(ev2.OutCount, 1);
            }
        }

        // Counts are differences from the baseline, floored at zero: baseline InCount 10 and
        // window InCount 25 give 15, while window InCount 8 gives 0. Marker is entries minus
        // exits.
        result.EnterCount = Math.Max(0, (int)(inCount - ev1.InCount));
        result.ExitCount = Math.Max(0, (int)(outCount - ev1.OutCount));
        result.Marker = result.EnterCount - result.ExitCount;

        return result;
    }
}
