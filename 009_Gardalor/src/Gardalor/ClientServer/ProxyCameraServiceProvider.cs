using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.Frames;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// The camera of a channel as a program that is not its server sees it (a client, another server that relays the
    /// channel): each stream is asked of the channel's server as a live stream (ProxyRequest for the main or
    /// alternative video or sound) under the given login, and its frames are raised as the camera's. A stream whose
    /// server cannot be reached or breaks off is asked for again every few seconds until it is stopped. The camera
    /// is steered through its server, not here: no PTZ, outputs or device archive.
    /// </summary>
    public class ProxyCameraServiceProvider : ICameraServiceProvider
    {
        private const int RetryDelayMs = 3000;

        private readonly IServerForChannelResolver _serverForChannelResolver;
        private readonly IMultiServerConfigReader _multiServerConfigReader;
        private readonly ConnectionParameters _connectionParameters;
        private readonly SubStreamParameters _subStreamParameters;
        private readonly AuthInfo _authInfo;
        private readonly Guid _requesterId = Guid.NewGuid();
        private readonly Dictionary<ChannelStreamTypes, ServerAnswersReader> _streams = new Dictionary<ChannelStreamTypes, ServerAnswersReader>();

        public ProxyCameraServiceProvider(IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader,
            ConnectionParameters connectionParameters, SubStreamParameters subStreamParameters, AuthInfo authInfo)
        {
            if (serverForChannelResolver == null)
                throw new ArgumentNullException("serverForChannelResolver");
            if (connectionParameters == null)
                throw new ArgumentNullException("connectionParameters");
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
            bool isVideo = channelStreamType == ChannelStreamTypes.MainVideo || channelStreamType == ChannelStreamTypes.AlternativeVideo;
            bool isSound = channelStreamType == ChannelStreamTypes.MainSound || channelStreamType == ChannelStreamTypes.AlternativeSound;
            // The server relays only the channel's video and sound; a channel without sound has none to relay.
            if (!isVideo && !(isSound && _connectionParameters.IsSoundOn))
                return;
            lock (_streams)
            {
                if (_streams.ContainsKey(channelStreamType))
                    return;
                bool isAlternative = channelStreamType == ChannelStreamTypes.AlternativeVideo || channelStreamType == ChannelStreamTypes.AlternativeSound;
                var reader = new ServerAnswersReader("Stream " + channelStreamType + " of channel " + _connectionParameters.Id + " from its server",
                    () => new ProxyRequest(GetServerUrl(), _connectionParameters.Id, _authInfo, _requesterId, isVideo, isAlternative),
                    answer => OnAnswer(channelStreamType, answer), RetryDelayMs);
                _streams.Add(channelStreamType, reader);
                reader.Start();
            }
        }

        public void StopStream(ChannelStreamTypes channelStreamType)
        {
            ServerAnswersReader reader;
            lock (_streams)
            {
                if (!_streams.TryGetValue(channelStreamType, out reader))
                    return;
                _streams.Remove(channelStreamType);
            }
            reader.Stop();
        }

        public void SendSound(RawSoundFrame frame)
        {
            throw new NotSupportedException("The sound to a camera goes through the channel's server");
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

        /// <summary>The address of the channel's server, as its typed requests are posted to it.</summary>
        private string GetServerUrl()
        {
            var server = _serverForChannelResolver.GetServerForChannel(_connectionParameters.Id);
            if (server == null)
                throw new GardalorException("The configuration names no server for channel " + _connectionParameters.Id);
            return ServicesProvider.GetServerConfigUpdateServiceUrl(server.Ip, server.Port);
        }

        private void OnAnswer(ChannelStreamTypes streamType, object answer)
        {
            var frameRef = answer as FrameRef;
            var frame = frameRef != null ? frameRef.FrameWrapper.Frame : answer as RawFrame;
            // The server keeps an idle sound stream open with empty frames.
            var handler = NewRawFrame;
            if (frame != null && frame.UndecodedRefData != null && frame.UndecodedRefData.Length > 0 && handler != null)
                handler(this, new NewRawFrameEventArgs(streamType, frame));
        }
    }
}
