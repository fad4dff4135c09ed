using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.GUI.DecodedVideo
{
    /// <summary>
    /// The real-time channels of a client: each channel of the configuration as its server relays it (a
    /// RealTimeCameraChannel whose camera is a ProxyCameraServiceProvider), asked for under the login that the
    /// client signed in with. A channel is made when it is first asked for, and made anew when the login changed.
    /// </summary>
    public class ChannelServerRtChannelsProvider : IRtChannelsProvider
    {
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly Func<AuthInfo> _getAuthInfo;
        private readonly Dictionary<Guid, KeyValuePair<string, RealTimeCameraChannel>> _channels = new Dictionary<Guid, KeyValuePair<string, RealTimeCameraChannel>>();

        /// <param name="getAuthInfo">The login of the client now (null before it signed in).</param>
        public ChannelServerRtChannelsProvider(ICommonConfigReader commonConfigReader, Func<AuthInfo> getAuthInfo)
        {
            if (commonConfigReader == null)
                throw new ArgumentNullException("commonConfigReader");
            if (getAuthInfo == null)
                throw new ArgumentNullException("getAuthInfo");
            _commonConfigReader = commonConfigReader;
            _getAuthInfo = getAuthInfo;
        }

        public event Action<Guid> RtChannelAdded;
        public event Action<Guid> RtChannelRemoving;
        public event Action<Guid> RtChannelRemoved;
        public event Action<Guid> RtChannelStoped;
        public event Action<Guid> RtChannelStarted;

        public bool IsRealTimeCameraChannelExist(Guid channelId)
        {
            lock (_channels)
                return _channels.ContainsKey(channelId);
        }

        /// <summary>The channel, or null when the configuration has no such channel.</summary>
        public RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId)
        {
            var authInfo = _getAuthInfo();
            string login = authInfo == null ? string.Empty : authInfo.UserName + "\n" + authInfo.Password;
            RealTimeCameraChannel old = null;
            RealTimeCameraChannel channel;
            lock (_channels)
            {
                KeyValuePair<string, RealTimeCameraChannel> held;
                if (_channels.TryGetValue(channelId, out held))
                {
                    if (held.Key == login)
                        return held.Value;
                    old = held.Value;
                    _channels.Remove(channelId);
                }
                channel = Create(channelId, authInfo);
                if (channel != null)
                    _channels[channelId] = new KeyValuePair<string, RealTimeCameraChannel>(login, channel);
            }
            if (old != null)
                Release(channelId, old);
            if (channel != null)
                RtChannelAdded?.Invoke(channelId);
            return channel;
        }

        public IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels()
        {
            lock (_channels)
                return _channels.Values.Select(c => c.Value).ToList();
        }

        private RealTimeCameraChannel Create(Guid channelId, AuthInfo authInfo)
        {
            var reader = new ChannelsConfigReader(_commonConfigReader);
            var channelConfig = reader.FindChannelConfig(channelId);
            if (channelConfig == null)
                return null;
            var chDef = channelConfig.ChDef;
            var channel = new RealTimeCameraChannel(true, true)
            {
                ChannelId = channelId,
                Name = chDef.Name,
                ChDef = chDef,
                CameraService = new ProxyCameraServiceProvider(reader, new MultiServerConfigReader(_commonConfigReader),
                    reader.ExtractProxyConnectionParameters(channelId), chDef.ExtractSubStreamParameters(), authInfo)
            };
            if (!chDef.IsSoundOn)
            {
                channel.DisableStreamType(ChannelStreamTypes.MainSound);
                channel.DisableStreamType(ChannelStreamTypes.AlternativeSound);
            }
            return channel;
        }

        private void Release(Guid channelId, RealTimeCameraChannel channel)
        {
            RtChannelRemoving?.Invoke(channelId);
            channel.FullStopReceivingFrames();
            channel.CameraService.Release();
            RtChannelRemoved?.Invoke(channelId);
        }
    }
}
