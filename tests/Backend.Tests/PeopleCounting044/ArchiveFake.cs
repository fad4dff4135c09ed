using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Tests.CrowdCounter007;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

namespace Backend.Tests.PeopleCounting044
{
    /// <summary>
    /// An archive of events kept in a list: the special-event search gives those of the type and channels asked for
    /// whose time is in [start, finish), from the oldest or the newest on, offset and limit applied.
    /// </summary>
    public class ArchiveFake
    {
        public List<Tuple<Guid, RawEvent>> Events { get; } = new List<Tuple<Guid, RawEvent>>();

        public void Add(Guid channelId, RawEvent rawEvent) => Events.Add(Tuple.Create(channelId, rawEvent));

        public IArchiveEventsReader Reader => InterfaceFake<IArchiveEventsReader>.Create((name, args) =>
            name == "FindSpecialEvents" ? Find((SpecialEventsSearchParams)args[0]) : null);

        private FindSpecialEventsResult Find(SpecialEventsSearchParams p)
        {
            var found = Events
                .Where(e => e.Item2.GetType().GUID == p.SelectedEventTypeId && p.SelectedChannels.Items.Contains(e.Item1))
                .Where(e => (p.StartTime == null || e.Item2.EventTime >= p.StartTime) && (p.FinishTime == null || e.Item2.EventTime < p.FinishTime))
                .OrderBy(e => e.Item2.EventTime).ToList();
            if (!p.IsSearchFromBegin)
                found.Reverse();
            return new FindSpecialEventsResult
            {
                Events = found.Skip(p.Offset).Take(p.Limit).Select(e => InterfaceFake<IArchiveEvent>.Create((name, args) =>
                    name == "get_RawEvent" ? e.Item2 : name == "get_ChannelId" ? (object)e.Item1 : null)).ToArray()
            };
        }
    }
}
