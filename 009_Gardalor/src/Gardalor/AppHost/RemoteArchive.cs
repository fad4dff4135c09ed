using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    /// <summary>
    /// The archive of a program that has none of its own (the gateway): frames, fragment lists and the archive's
    /// start are asked of the channel's server (ArchiveFramesRequest, GetFragmentsIntervalRequest), or of the server
    /// at forceServerUrl, with the user's credentials.
    /// </summary>
    public class ArchiveFramesReceiverFabric : IArchiveFramesReceiverFabricS, IService
    {
        private readonly IServerForChannelResolver _serverForChannelResolver;

        public ArchiveFramesReceiverFabric(IServerForChannelResolver serverForChannelResolver)
        {
            _serverForChannelResolver = serverForChannelResolver;
        }

        public IArchiveFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, IArchiveFramesDistributor framesDistributor,
            int maxBufferedVideoFrames, User user = null, string forceServerUrl = null)
        {
            var request = new ArchiveFramesRequest(forceServerUrl ?? GetServerUrl(receiverParams.ChannelId), user == null ? null : user.GetAuthInfo(),
                receiverParams, maxBufferedVideoFrames, ArchiveTypes.Main);
            return new RemoteArchiveFramesReceiver(request, framesDistributor);
        }

        public IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo)
        {
            return new RemoteFragmentsReceiver(this);
        }

        /// <summary>The start of the channel's first fragment on its server; DateTime.MinValue when it has none.</summary>
        public DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo)
        {
            var first = GetFragments(channelId, DateTime.MinValue, DateTime.MaxValue, 1, authInfo).FirstOrDefault();
            return first == null ? DateTime.MinValue : first.begLink.timestmp;
        }

        private List<VideoFragment> GetFragments(Guid channelId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo)
        {
            var request = new GetFragmentsIntervalRequest(GetServerUrl(channelId), channelId, authInfo, fromTime, toTime, maxObjectsNum, ArchiveTypes.Main);
            var fragments = new List<VideoFragment>();
            using (var client = new ServerRequestClient(request))
            {
                foreach (var answer in client.ReadAnswers())
                {
                    var part = answer as VideoFragment[];
                    if (part != null)
                        fragments.AddRange(part);
                }
            }
            return fragments;
        }

        private string GetServerUrl(Guid channelId)
        {
            var server = _serverForChannelResolver.GetServerForChannel(channelId);
            if (server == null)
                throw new GardalorException("The configuration names no server for channel " + channelId);
            return ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port);
        }

        private class RemoteFragmentsReceiver : IFragmentsReceiver
        {
            private readonly ArchiveFramesReceiverFabric _fabric;

            public RemoteFragmentsReceiver(ArchiveFramesReceiverFabric fabric)
            {
                _fabric = fabric;
            }

            public List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo)
            {
                return _fabric.GetFragments(srcId, fromTime, toTime, maxObjectsNum, authInfo);
            }
        }
    }

    /// <summary>
    /// Reads a channel's archive from its server on its own thread and hands the frames, then the end mark, to
    /// the distributor. A server that cannot be reached ends the archive at once (the end mark without a time).
    /// </summary>
    public class RemoteArchiveFramesReceiver : IArchiveFramesReceiver
    {
        private readonly ArchiveFramesRequest _request;
        private readonly IArchiveFramesDistributor _distributor;
        private ServerRequestClient _client;
        private volatile bool _stopped;
        private volatile bool _working;

        public RemoteArchiveFramesReceiver(ArchiveFramesRequest request, IArchiveFramesDistributor distributor)
        {
            _request = request;
            _distributor = distributor;
        }

        public bool IsWorking
        {
            get { return _working; }
        }

        public void Start()
        {
            _working = true;
            new Thread(Run) { IsBackground = true, Name = "Archive of " + _request.ChannelId }.Start();
        }

        public void Stop()
        {
            _stopped = true;
            var client = _client;
            if (client != null)
                client.Dispose();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Run()
        {
            DateTime? end = null;
            try
            {
                using (_client = new ServerRequestClient(_request) { TimeoutMs = 60000 })
                {
                    foreach (var answer in _client.ReadAnswers())
                    {
                        if (_stopped)
                            return;
                        var frame = answer as FrameRef;
                        var mark = answer as ArchiveEndMark;
                        if (mark != null)
                        {
                            end = mark.LastFrameTime;
                            break;
                        }
                        if (frame != null && !_distributor.Distribute(_request.ChannelId, new ArchiveFrameData(frame, null)))
                            return;
                    }
                }
            }
            catch (Exception e)
            {
                if (!_stopped)
                    Logger.LogException(e, "Archive of channel " + _request.ChannelId + " from " + _request.ServerUrl);
            }
            finally
            {
                _client = null;
                _working = false;
            }
            if (!_stopped)
                _distributor.Distribute(_request.ChannelId, new ArchiveFrameData(null, end ?? DateTime.UtcNow));
        }
    }
}
