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
        private readonly Dictionary<ChannelStreamTypes, StreamReader> _streams = new Dictionary<ChannelStreamTypes, StreamReader>();
        private readonly IMcLogger _logger = Logger.CreateLogger("ProxyCameraService");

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
                var reader = new StreamReader(this, channelStreamType, isVideo);
                _streams.Add(channelStreamType, reader);
                reader.Start();
            }
        }

        public void StopStream(ChannelStreamTypes channelStreamType)
        {
            StreamReader reader;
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

        private void OnFrame(ChannelStreamTypes streamType, RawFrame frame)
        {
            var handler = NewRawFrame;
            if (handler != null)
                handler(this, new NewRawFrameEventArgs(streamType, frame));
        }

        /// <summary>One stream read from the server on its own thread.</summary>
        private sealed class StreamReader
        {
            private readonly ProxyCameraServiceProvider _owner;
            private readonly ChannelStreamTypes _streamType;
            private readonly bool _isVideo;
            private readonly ManualResetEvent _stopped = new ManualResetEvent(false);
            private ServerRequestClient _client;

            public StreamReader(ProxyCameraServiceProvider owner, ChannelStreamTypes streamType, bool isVideo)
            {
                _owner = owner;
                _streamType = streamType;
                _isVideo = isVideo;
            }

            public void Start()
            {
                new Thread(Run) { IsBackground = true, Name = "Proxy stream " + _owner._connectionParameters.Id + " " + _streamType }.Start();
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
                bool isAlternative = _streamType == ChannelStreamTypes.AlternativeVideo || _streamType == ChannelStreamTypes.AlternativeSound;
                string lastError = null;
                while (!_stopped.WaitOne(0))
                {
                    try
                    {
                        var url = _owner.GetServerUrl();
                        var request = new ProxyRequest(url, channelId, _owner._authInfo, _owner._requesterId, _isVideo, isAlternative);
                        // A live stream has no end: the read waits as long as the server sends nothing.
                        using (_client = new ServerRequestClient(request) { TimeoutMs = Timeout.Infinite })
                        {
                            foreach (var answer in _client.ReadAnswers())
                            {
                                if (_stopped.WaitOne(0))
                                    return;
                                var frameRef = answer as FrameRef;
                                var frame = frameRef != null ? frameRef.FrameWrapper.Frame : answer as RawFrame;
                                // The server keeps an idle sound stream open with empty frames.
                                if (frame != null && frame.UndecodedRefData != null && frame.UndecodedRefData.Length > 0)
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
}
