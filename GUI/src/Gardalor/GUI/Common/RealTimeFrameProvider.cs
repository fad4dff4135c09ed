using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI.Common.RealTimeFrameProvider
{
    /// <summary>
    /// Where the client's viewers take their frames: the archive of a channel (from the program's archive receivers),
    /// its recorded fragments, and its live channel (from the real-time channels, when the program has them).
    /// </summary>
    public class RealTimeFrameProvider
    {
        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly IRtChannelsProvider _rtChannelsProvider;

        public RealTimeFrameProvider(IArchiveFramesReceiverFabric archiveFramesReceiverFabric, IChannelsConfigReader channelsConfigReader,
            IMultiServerConfigReader multiServerConfigReader, IRtChannelsProvider rtChannelsProvider)
        {
            if (archiveFramesReceiverFabric == null)
                throw new ArgumentNullException("archiveFramesReceiverFabric");
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;
            _rtChannelsProvider = rtChannelsProvider;
        }

        /// <summary>The recorded fragments of the channel between the times.</summary>
        public List<VideoFragment> GetFragments(Guid channelId, DateTime fromUtc, DateTime toUtc, int maxCount)
        {
            return _archiveFramesReceiverFabric.CreateFragmentsReceiver(null).GetOriginalFragments(channelId, fromUtc, toUtc, maxCount, null);
        }

        /// <summary>Starts reading the channel's archive forward from the key frame nearest the time, at the speed.</summary>
        public IArchiveFramesReceiver StartArchive(Guid channelId, DateTime fromUtc, double speed, bool withSound,
            IArchiveFramesDistributor distributor, int maxBufferedVideoFrames)
        {
            var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), channelId, new FrameLink(channelId, fromUtc, null),
                withSound ? new FrameLink(channelId, fromUtc, null) : null, Guid.NewGuid(), true, speed, true, false, false, false,
                SearchTypes.FULL, false);
            var receiver = _archiveFramesReceiverFabric.GetFramesReceiver(receiverParams, distributor, maxBufferedVideoFrames);
            receiver.Start();
            return receiver;
        }

        /// <summary>The live channel, or null when the program has no real-time channels.</summary>
        public RealTimeCameraChannel TryGetRealTimeChannel(Guid channelId)
        {
            return _rtChannelsProvider == null ? null : _rtChannelsProvider.GetRealTimeCameraChannel(channelId);
        }
    }
}
