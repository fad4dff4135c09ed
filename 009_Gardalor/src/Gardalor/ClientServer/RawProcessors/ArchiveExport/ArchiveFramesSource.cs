using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer.RawProcessors.ArchiveExport
{
    /// <summary>
    /// The archive of the server as an export reads it, on behalf of the exporting user: the channel's frames of
    /// the interval, read as fast as they are taken.
    /// </summary>
    internal class ArchiveFramesSource : ExportUserContext
    {
        private const int BufferedFrames = 100;
        private readonly IArchiveFramesReceiverFabric _fabric;
        private readonly IChannelsConfigReader _channelsConfigReader;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly User _user;

        public ArchiveFramesSource(IArchiveFramesReceiverFabric fabric, IChannelsConfigReader channelsConfigReader,
            IMultiServerConfigReader multiServerConfigReader, User user)
        {
            _fabric = fabric;
            _channelsConfigReader = channelsConfigReader;
            _multiServerConfigReader = multiServerConfigReader;
            _user = user;
        }

        public override IEnumerable<FrameRef> ReadFrames(ChannelExportInfo channel, DateTime from, DateTime to)
        {
            if (_channelsConfigReader.FindChannelConfig(channel.ChannelId) == null)
                yield break;
            var distributor = new BlockingDistributor(BufferedFrames);
            var link = new FrameLink(channel.ChannelId, from, null);
            var receiverParams = new ArchiveFramesReceiverParams(Guid.NewGuid(), channel.ChannelId, link, channel.AddSound ? link : null,
                Guid.NewGuid(), true, 0, false, false, false, false, SearchTypes.FULL, false);
            using (var receiver = _fabric.GetFramesReceiver(receiverParams, distributor, BufferedFrames, _user))
            {
                receiver.Start();
                try
                {
                    foreach (var data in distributor.Frames.GetConsumingEnumerable())
                    {
                        if (data.frame == null)
                            yield break;
                        if (data.frame.FrameWrapper.TimeStamp > to)
                        {
                            data.frame.Dispose();
                            yield break;
                        }
                        yield return data.frame;
                    }
                }
                finally
                {
                    distributor.Close();
                }
            }
        }

        private class BlockingDistributor : IArchiveFramesDistributor
        {
            private volatile bool _closed;

            public BlockingDistributor(int capacity)
            {
                Frames = new BlockingCollection<ArchiveFrameData>(capacity);
            }

            public BlockingCollection<ArchiveFrameData> Frames { get; private set; }

            public bool Distribute(Guid channelId, ArchiveFrameData data)
            {
                while (!_closed)
                {
                    if (Frames.TryAdd(data, 100))
                    {
                        if (data.frame == null)
                            Frames.CompleteAdding();
                        return true;
                    }
                }
                if (data.frame != null)
                    data.frame.Dispose();
                return false;
            }

            public void Close()
            {
                _closed = true;
                ArchiveFrameData left;
                while (Frames.TryTake(out left))
                {
                    if (left.frame != null)
                        left.frame.Dispose();
                }
            }
        }
    }
}
