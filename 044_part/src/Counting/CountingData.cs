using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Analysis.TrackerNS;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Analysis.Bricks.TrackerPluginNS
{
    public static class TrackerConstants
    {
        /// <summary>How often the counter's totals are kept in the archive as a people-counting event.</summary>
        public static readonly TimeSpan SaveInterval = TimeSpan.FromMinutes(1);
    }

    /// <summary>Whoever else wants a channel's crossings as they are counted.</summary>
    public interface ICountSink
    {
        void NotifyCounts(long inCount, long outCount, Guid channelId, DateTime time);
    }

    /// <summary>
    /// The channel a people counter counts for: its id, its settings and the archive its totals are kept in.
    /// </summary>
    public class CountingDataProcessor
    {
        public CountingDataProcessor()
        {
        }

        public CountingDataProcessor(Guid channelId, ChannelSettings settings, IArchiveEventsReader archiveEventsReader)
        {
            ChannelId = channelId;
            Settings = settings;
            ArchiveEventsReader = archiveEventsReader;
        }

        protected Guid ChannelId { get; set; }

        protected ChannelSettings Settings { get; set; }

        public IArchiveEventsReader ArchiveEventsReader { get; protected set; }

        public Guid GetChannelId() => ChannelId;

        public ChannelSettings GetChannelSettings() => Settings;
    }

    /// <summary>
    /// The totals the channel's counter had reached: those of its last people-counting event in the archive
    /// (0 when there is none or no archive).
    /// </summary>
    public class ArchiveReader
    {
        private readonly PeopleCountingEvent _last;

        public ArchiveReader(CountingDataProcessor data)
        {
            if (data.ArchiveEventsReader == null)
                return;
            var search = new SpecialEventsSearchParams(
                SelectedItemsStrict<Guid>.CreateStrictSelective(new[] { data.GetChannelId() }),
                typeof(PeopleCountingEvent).GUID, SelectedItems<EventCategories>.CreateAll(),
                DateTime.MinValue, DateTime.UtcNow, false, 0, 1, null, null);
            var found = data.ArchiveEventsReader.FindSpecialEvents(search);
            _last = found?.Events?.Select(e => e.RawEvent).OfType<PeopleCountingEvent>().FirstOrDefault();
        }

        public long GetTotalIn() => _last?.InCount ?? 0;

        public long GetTotalOut() => _last?.OutCount ?? 0;
    }
}
