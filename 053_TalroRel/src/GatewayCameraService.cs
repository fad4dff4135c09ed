using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;

namespace TalroRel
{
    /// <summary>
    /// The camera of a gateway channel: its streams come from the channel's main server, as proxied live streams
    /// (ProxyServerStreamedRequest with a ProxyRequest for the main or alternative video or sound), under the
    /// user's credentials. A stream whose server cannot be reached or breaks off is asked for again every five
    /// seconds until it is stopped. The gateway neither sends sound to the camera nor steers it.
    /// </summary>
    internal class GatewayCameraService : ICameraServiceProvider
    {
        private const int RetryDelayMs = 5000;

        private readonly IServerForChannelResolver _serverForChannelResolver;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly ConnectionParameters _connectionParameters;
        private readonly SubStreamParameters _subStreamParameters;
        private readonly AuthInfo _authInfo;
        private readonly Dictionary<ChannelStreamTypes, StreamWorker> _streams = new Dictionary<ChannelStreamTypes, StreamWorker>();
        private readonly IMcLogger _logger = Logger.CreateLogger("GatewayCameraService");
        private readonly Guid _requesterId = Guid.NewGuid();

        public GatewayCameraService(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader,
            ConnectionParameters connectionParameters, SubStreamParameters subStreamParameters, AuthInfo authInfo)
        {
            _serverForChannelResolver = serverForChannelResolver;
            _multiServerConfigReader = multiServerConfigReader;
            _connectionParameters = connectionParameters;
            _subStreamParameters = subStreamParameters;
            _authInfo = authInfo;
        }

        public event NewRawFrameEventHandler NewRawFrame;

        public event NewRawEventHandler NewEvent;

        public IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state)
        {
            Func<DeviceCapabilities> get = () => new DeviceCapabilities(string.Empty);
            return get.BeginInvoke(callback, state);
        }

        public DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult)
        {
            return ((Func<DeviceCapabilities>)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate).EndInvoke(asyncResult);
        }

        public bool IsStreamActive(ChannelStreamTypes streamType)
        {
            lock (_streams)
                return _streams.ContainsKey(streamType);
        }

        public void StartStream(ChannelStreamTypes channelStreamType)
        {
            lock (_streams)
            {
                if (_streams.ContainsKey(channelStreamType))
                    return;
                var worker = new StreamWorker(this, channelStreamType);
                _streams.Add(channelStreamType, worker);
                worker.Start();
            }
        }

        public void StopStream(ChannelStreamTypes channelStreamType)
        {
            StreamWorker worker;
            lock (_streams)
            {
                if (!_streams.TryGetValue(channelStreamType, out worker))
                    return;
                _streams.Remove(channelStreamType);
            }
            worker.Stop();
        }

        public void SendSound(RawSoundFrame frame)
        {
            throw new NotSupportedException("The gateway does not send sound to cameras");
        }

        public IPtzController GetPtzController()
        {
            return null;
        }

        public IDigitalOutputsController GetDigitalOutputsController()
        {
            return null;
        }

        public IDeviceArchiveController GetDeviceArchiveController()
        {
            return null;
        }

        public void Release()
        {
            List<ChannelStreamTypes> streams;
            lock (_streams)
                streams = new List<ChannelStreamTypes>(_streams.Keys);
            foreach (var stream in streams)
                StopStream(stream);
        }

        private void OnFrame(ChannelStreamTypes streamType, RawFrame frame)
        {
            var handler = NewRawFrame;
            if (handler != null)
                handler(this, new NewRawFrameEventArgs(streamType, frame));
        }

        /// <summary>One stream taken from the server on its own thread.</summary>
        private class StreamWorker
        {
            private readonly GatewayCameraService _owner;
            private readonly ChannelStreamTypes _streamType;
            private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
            private ServerRequestClient _client;

            public StreamWorker(GatewayCameraService owner, ChannelStreamTypes streamType)
            {
                _owner = owner;
                _streamType = streamType;
            }

            public void Start()
            {
                new Thread(Run) { IsBackground = true, Name = "Gateway stream " + _owner._connectionParameters.Id + " " + _streamType }.Start();
            }

            public void Stop()
            {
                _stopped.Set();
                var client = _client;
                if (client != null)
                    client.Dispose();
            }

            private void Run()
            {
                var channelId = _owner._connectionParameters.Id;
                string lastError = null;
                while (!_stopped.WaitOne(0))
                {
                    try
                    {
                        var server = _owner._serverForChannelResolver.GetServerForChannel(channelId);
                        if (server == null)
                            throw new GardalorException("The configuration names no server for channel " + channelId);
                        var url = ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port);
                        bool isVideo = _streamType == ChannelStreamTypes.MainVideo || _streamType == ChannelStreamTypes.AlternativeVideo;
                        bool isAlternative = _streamType == ChannelStreamTypes.AlternativeVideo || _streamType == ChannelStreamTypes.AlternativeSound;
                        var request = new ProxyServerStreamedRequest(url, new ProxyRequest(url, channelId, _owner._authInfo, _owner._requesterId, isVideo, isAlternative));
                        using (_client = new ServerRequestClient(request))
                        {
                            foreach (var answer in _client.ReadAnswers())
                            {
                                if (_stopped.WaitOne(0))
                                    return;
                                var frameRef = answer as FrameRef;
                                var frame = frameRef != null ? frameRef.FrameWrapper.Frame : answer as RawFrame;
                                if (frame != null)
                                    _owner.OnFrame(_streamType, frame);
                                lastError = null;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // One log line for each new kind of failure, not one every retry.
                        if (!_stopped.WaitOne(0) && e.Message != lastError)
                            _owner._logger.LogException(e, "Stream " + _streamType + " of channel " + channelId + " from its server");
                        lastError = e.Message;
                    }
                    finally
                    {
                        _client = null;
                    }
                    _stopped.WaitOne(RetryDelayMs);
                }
            }
        }
    }

    /// <summary>The events of a gateway channel, as its RealTimeCameraChannel receives them.</summary>
    internal class GatewayEventReceiver : ChannelEventReceiver
    {
        private readonly bool _isArchive;

        public GatewayEventReceiver(Guid channelId, bool isArchive)
            : base(channelId)
        {
            _isArchive = isArchive;
        }
    }

    /// <summary>
    /// Commands to a gateway channel: the gateway does not steer cameras or switch their recording (clients send
    /// those to the channel's server), so a command is refused with a log line.
    /// </summary>
    internal class GatewayCommandProcessor : IChannelCommandProcessor
    {
        private readonly AuthInfo _authInfo;
        private readonly IChannelsConfigReader _channelsConfigReader;

        public GatewayCommandProcessor(AuthInfo authInfo, IChannelsConfigReader channelsConfigReader)
        {
            _authInfo = authInfo;
            _channelsConfigReader = channelsConfigReader;
        }

        public void ExecCommand(RawChannelCommand command, bool waitResult)
        {
            Logger.LogError("The gateway refuses the channel command " + command.GetType().Name + " of " + (_authInfo == null ? string.Empty : _authInfo.UserName));
        }
    }
}
