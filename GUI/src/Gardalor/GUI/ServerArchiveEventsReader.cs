using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Gardalor.GUI
{
    /// <summary>
    /// The archive's events and pictures as the client reads them: each channel's are asked of the channel's server
    /// (SpecialEventsRequest, ArchiveFramesRequest) under the login the client signed in with; the event types and the
    /// channels are those the client knows (its plug-ins' events, the configuration's channels).
    /// </summary>
    public class ServerArchiveEventsReader : IArchiveEventsReader
    {
        private readonly IChannelToServerInfoProviderFactory _channelToServerInfoProviderFactory;
        private readonly ICommonConfigReader _commonConfigReader;

        public ServerArchiveEventsReader(IChannelToServerInfoProviderFactory channelToServerInfoProviderFactory, ICommonConfigReader commonConfigReader)
        {
            if (channelToServerInfoProviderFactory == null)
                throw new ArgumentNullException("channelToServerInfoProviderFactory");
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            _channelToServerInfoProviderFactory = channelToServerInfoProviderFactory;
            _commonConfigReader = commonConfigReader;
        }

        /// <summary>The events that the client's plug-ins registered (the client does not know which the unified log keeps).</summary>
        public List<EventTypeInfo> GetEventTypes(bool? onlyUnifiedLogEvents, bool isOnlyWithGuiName)
        {
            return PluginManager.Instance.EventDescriptions.Values
                .Where(e => !isOnlyWithGuiName || !string.IsNullOrEmpty(e.GUIName))
                .Select(e => new EventTypeInfo(e.GUID, e.GUIName, new string[0]))
                .ToList();
        }

        /// <summary>The configuration's channels; with a plug-in, only the channels that it analyses.</summary>
        public List<RawChannelInfo> GetChannels(Guid? filteredPlugin)
        {
            var config = _commonConfigReader.GetCommonConfig();
            if (config == null)
                return new List<RawChannelInfo>();
            return config.ChannelsConfig.SecChannels
                .Where(c => filteredPlugin == null || (c.AttachedAnalysts != null && c.AttachedAnalysts.Contains(filteredPlugin.Value)))
                .Select(c => new RawChannelInfo(c.Id, c.Name, c.Ip))
                .ToList();
        }

        /// <summary>The events of the channels from their servers, one request a server, merged in time order up to the limit.</summary>
        public FindSpecialEventsResult FindSpecialEvents(SpecialEventsSearchParams searchParams)
        {
            if (searchParams == null)
                throw new ArgumentNullException("searchParams");
            var servers = _channelToServerInfoProviderFactory.GetChannelToServerInfoProvider();
            var events = new List<IArchiveEvent>();
            DateTime? minArchiveTime = null;
            foreach (var group in searchParams.SelectedChannels.Items.GroupBy(servers.GetServerUrl).Where(g => g.Key != null))
            {
                var options = new FindSpecialEventsOptions(group.ToSelectedItemsStrict(), searchParams.SelectedEventTypeId,
                    searchParams.SelectedCategories, searchParams.StartTime, searchParams.FinishTime, searchParams.IsSearchFromBegin,
                    searchParams.Offset, searchParams.Limit, searchParams.Comment, ArchiveTypes.Main, searchParams.QueryOptions);
                using (var client = new ServerRequestClient(new SpecialEventsRequest(group.Key, servers.GetAuthInfo(group.First()), options)))
                {
                    foreach (var result in client.ReadAnswers().OfType<FindSpecialEventsResult>())
                    {
                        if (result.Events != null)
                            events.AddRange(result.Events);
                        if (result.MinArchiveTime != null && (minArchiveTime == null || result.MinArchiveTime < minArchiveTime))
                            minArchiveTime = result.MinArchiveTime;
                    }
                }
            }
            events.Sort();
            if (!searchParams.IsSearchFromBegin)
                events.Reverse();
            if (searchParams.Limit > 0 && events.Count > searchParams.Limit)
                events = events.Take(searchParams.Limit).ToList();
            return new FindSpecialEventsResult(minArchiveTime, events.ToArray());
        }

        /// <summary>
        /// The channel's archive picture nearest the time (Near: the key frame at or before it; Greater: the first frame after
        /// it), decoded to BGR24 (format 24); false when the archive has none there.
        /// </summary>
        public bool FindVideoFrameNearest(Guid srcId, DateTime time, out int width, out int height, out int stride, out int format,
            out byte[] bytes, out DateTime? frameTime, ArchiveFrameSearchDirection dir = ArchiveFrameSearchDirection.Near)
        {
            width = height = stride = format = 0;
            bytes = null;
            frameTime = null;
            var servers = _channelToServerInfoProviderFactory.GetChannelToServerInfoProvider();
            var url = servers.GetServerUrl(srcId);
            if (url == null)
                return false;
            bool forward = dir != ArchiveFrameSearchDirection.Less;
            var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), srcId, new FrameLink(srcId, time, null), null, Guid.NewGuid(),
                forward, 0, false, false, false, true, dir == ArchiveFrameSearchDirection.Greater ? SearchTypes.None : SearchTypes.FULL, false);
            using (var client = new ServerRequestClient(new ArchiveFramesRequest(url, servers.GetAuthInfo(srcId), receiverParams, 1, ArchiveTypes.Main)))
            using (var decoder = new VideoFrameDecoder(new DecoderService()))
            {
                foreach (var frame in client.ReadAnswers().OfType<FrameRef>())
                {
                    using (frame)
                    {
                        if (!frame.FrameWrapper.IsVideoFrame())
                            continue;
                        var picture = decoder.Decode(frame.FrameWrapper.Frame);
                        if (picture == null)
                            continue;
                        width = picture.Width;
                        height = picture.Height;
                        stride = picture.Stride;
                        format = picture.BitsPerPixel;
                        bytes = picture.Data;
                        frameTime = picture.Timestamp;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The servers take no unified-log search from a client here.</summary>
        public Task<FindUnifiedLogEventsResult> FindUnifiedLogEventsAsync(UnifiedLogEventsSearchParams searchParams)
        {
            var source = new TaskCompletionSource<FindUnifiedLogEventsResult>();
            source.SetException(new NotSupportedException("The servers answer no unified-log search of a client"));
            return source.Task;
        }

        public void Dispose()
        {
        }
    }
}
