using System;
using System.Collections.Generic;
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
using Gardalor.RtInfoProviding;

namespace TalroRel
{
    /// <summary>
    /// The camera of a gateway channel: its streams come from the channel's main server, as proxied live streams
    /// (ProxyServerStreamedRequest with a ProxyRequest for the main or alternative video or sound), under the
    /// user's credentials. A stream whose server cannot be reached or breaks off is asked for again every five
    /// seconds until it is stopped. The channel's events and recording state come from the server's info channel
    /// (InfoChannelsHolder): the state goes to ChannelState, each event is raised as the camera's. The gateway
    /// neither sends sound to the camera nor steers it.
    /// </summary>
    internal class GatewayCameraService : ICameraServiceProvider
    {
        private const int RetryDelayMs = 5000;

        private readonly IServerForChannelResolver _serverForChannelResolver;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly ConnectionParameters _connectionParameters;
        private readonly SubStreamParameters _subStreamParameters;
        private readonly AuthInfo _authInfo;
        private readonly Dictionary<ChannelStreamTypes, ServerAnswersReader> _streams = new Dictionary<ChannelStreamTypes, ServerAnswersReader>();
        private readonly Guid _requesterId = Guid.NewGuid();
        private RtChannelState _channelState;

        public GatewayCameraService(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader,
            ConnectionParameters connectionParameters, SubStreamParameters subStreamParameters, AuthInfo authInfo)
        {
            _serverForChannelResolver = serverForChannelResolver;
            _multiServerConfigReader = multiServerConfigReader;
            _connectionParameters = connectionParameters;
            _subStreamParameters = subStreamParameters;
            _authInfo = authInfo;
            InfoChannelsHolder.ChannelEventReceived += OnInfoChannelEvent;
        }

        public event NewRawFrameEventHandler NewRawFrame;

        public event NewRawEventHandler NewEvent;

        /// <summary>The state of the channel that this camera serves: its recording state is the server's.</summary>
        public RtChannelState ChannelState
        {
            get { return _channelState; }
            set
            {
                _channelState = value;
                if (value != null)
                    value.ArchiveRec = InfoChannelsHolder.IsArchiveRecording(_connectionParameters.Id);
            }
        }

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
                var worker = new ServerAnswersReader("Gateway stream " + _connectionParameters.Id + " " + channelStreamType,
                    () => CreateStreamRequest(channelStreamType), answer => OnAnswer(channelStreamType, answer), RetryDelayMs);
                _streams.Add(channelStreamType, worker);
                worker.Start();
            }
        }

        public void StopStream(ChannelStreamTypes channelStreamType)
        {
            ServerAnswersReader worker;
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
            InfoChannelsHolder.ChannelEventReceived -= OnInfoChannelEvent;
            List<ChannelStreamTypes> streams;
            lock (_streams)
                streams = new List<ChannelStreamTypes>(_streams.Keys);
            foreach (var stream in streams)
                StopStream(stream);
        }

        private void OnInfoChannelEvent(Guid channelId, RawEvent rawEvent, bool archiveRec)
        {
            if (channelId != _connectionParameters.Id)
                return;
            var state = _channelState;
            if (state != null)
                state.ArchiveRec = archiveRec;
            var handler = NewEvent;
            if (rawEvent != null && handler != null)
                handler(this, new NewEventEventArgs(rawEvent));
        }

        private void OnFrame(ChannelStreamTypes streamType, RawFrame frame)
        {
            var handler = NewRawFrame;
            if (handler != null)
                handler(this, new NewRawFrameEventArgs(streamType, frame));
        }

        /// <summary>The request of the stream, to the channel's server as the configuration names it.</summary>
        private ServerRequest CreateStreamRequest(ChannelStreamTypes streamType)
        {
            var channelId = _connectionParameters.Id;
            var server = _serverForChannelResolver.GetServerForChannel(channelId);
            if (server == null)
                throw new GardalorException("The configuration names no server for channel " + channelId);
            var url = ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port);
            bool isVideo = streamType == ChannelStreamTypes.MainVideo || streamType == ChannelStreamTypes.AlternativeVideo;
            bool isAlternative = streamType == ChannelStreamTypes.AlternativeVideo || streamType == ChannelStreamTypes.AlternativeSound;
            return new ProxyServerStreamedRequest(url, new ProxyRequest(url, channelId, _authInfo, _requesterId, isVideo, isAlternative));
        }

        private void OnAnswer(ChannelStreamTypes streamType, object answer)
        {
            var frameRef = answer as FrameRef;
            var frame = frameRef != null ? frameRef.FrameWrapper.Frame : answer as RawFrame;
            if (frame != null)
                OnFrame(streamType, frame);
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
