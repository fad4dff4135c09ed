/*
 * Keeps real-time camera channels per pair of channel and user, building a gateway-backed channel
 * from the common config the first time a user asks for one. Lookups and creation run under one
 * lock, so two concurrent requests for the same pair produce a single channel. Channels are torn
 * down in two ways: by channel id when the config changes, or by user when the holder reports a
 * password mismatch. Teardown stops event processing and frame reception before the entries leave
 * the holder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Config.ConfigProviding;

namespace TalroRel
{
    class GatewayRtChannelProvider : IService, IRtChannelsProvider
    {
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly object _locker = new object();
        /// <summary>
        /// Holds the channels keyed by channel id and by user, and raises PasswordMismatch, which
        /// is wired to per-user removal.
        /// </summary>
        private readonly ChannelHolder _rtChannels = new ChannelHolder();

        public GatewayRtChannelProvider(ICommonConfigReader commonConfigReader)
        {
            _commonConfigReader = commonConfigReader;
            _rtChannels.PasswordMismatch += OnPasswordMismatch;
        }

        public bool IsRealTimeCameraChannelExist(Guid channelId)
        {
            return _rtChannels.Contains(channelId);
        }

        public RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels()
        {
            // Wrapped read-only so callers can't alter the list they receive.
            return new ReadOnlyCollection<RealTimeCameraChannel>(_rtChannels.GetAll());
        }

        /// <summary>
        /// Returns the cached channel for this user, or creates, stores and returns a new one. It
        /// returns null when the channel id is not in the config, and nothing is cached in that
        /// case.
        /// </summary>
        internal RealTimeCameraChannel FindRealTimeCameraChannelForUser(Guid channelId, User user)
        {
            lock (_locker)
            {
                RealTimeCameraChannel realTimeCameraChannel;
                var logger = Logger.MCLogger("RtChannel");
                if (_rtChannels.TryGetChannel(channelId, user, out realTimeCameraChannel))
                {
                    logger.LogInfo($"Получили rtchannel для {user.Name}, Id = {channelId}");
                    return realTimeCameraChannel;
                }

                realTimeCameraChannel = CreateRtfChannel(channelId, user);
                if (realTimeCameraChannel != null)
                {
                    _rtChannels.AddChannel(user, realTimeCameraChannel);
                    logger.LogInfo($"Создали rtchannel для {user.Name}, Id = {channelId}");
                }

                return realTimeCameraChannel;
            }
        }

        internal void RemoveRtChannelsById(Guid channelId)
        {
            // Channels are stopped outside the lock; only the removal from the holder is locked.
            foreach (var channel in _rtChannels.GetChannels(channelId))
            {
                channel.StopEventsProcessing();
                channel.FullStopReceivingFrames();
            }

            lock (_locker)
            {
                _rtChannels.Remove(channelId);
            }
        }

        private void RemoveRtChannelsForUser(Guid userId)
        {
            foreach (var channel in _rtChannels.GetUsersChannels(userId))
            {
                channel.StopEventsProcessing();
                channel.FullStopReceivingFrames();
            }

            lock (_locker)
            {
                _rtChannels.RemoveUsersChannels(userId);
            }
        }

        /// <summary>
        /// Builds a channel whose camera service connects through the gateway with the user's own
        /// credentials, the channel's proxy parameters and its sub-stream parameters.
        /// </summary>
        private RealTimeCameraChannel CreateRtfChannel(Guid channelId, User user)
        {
            var channelsConfig = new ChannelsConfigReader(_commonConfigReader);
            var channelInfo = channelsConfig.FindChannelConfig(channelId);

            if (channelInfo == null)
            {
                return null;
            }

            var mainChannelDef = channelInfo.ChDef;

            var authInfo = user.GetAuthInfo();
            var proxyConnectionParameters = channelsConfig.ExtractProxyConnectionParameters(channelId);
            var mscr = new MultiServerConfigReader(_commonConfigReader);

            // The two boolean constructor arguments are passed as true.
            var rtCameraChannel = new RealTimeCameraChannel(true, true)
            {
                CameraService =
                    new GatewayCameraService(channelsConfig.ServerForChannelResolver, mscr,
                       proxyConnectionParameters, mainChannelDef.ExtractSubStreamParameters(), authInfo),
                ChannelId = channelId,
                Name = mainChannelDef.Name,
                ChDef = mainChannelDef,
                EventReceiver = new GatewayEventReceiver(channelId, false),
                CommandProcessor = new GatewayCommandProcessor(authInfo,
                    new ChannelsConfigReader(_commonConfigReader))
            };

            ((GatewayCameraService)rtCameraChannel.CameraService).ChannelState = rtCameraChannel.State;

            // XOR clears the ConnectToSourceLost flag from All, so the receiver subscribes to
            // every event type except that one.
            rtCameraChannel.EventReceiver.
                ApplyChannelEventTypes(ChannelEventTypes.All ^ ChannelEventTypes.ConnectToSourceLost);

            if (!rtCameraChannel.EventReceiver.Active)
            {
                rtCameraChannel.EventReceiver.Start();
            }

            // For channels with sound off, both the main and the alternative sound streams are
            // disabled.
            if (!mainChannelDef.IsSoundOn)
            {
                rtCameraChannel.DisableStreamType(ChannelStreamTypes.MainSound);
                rtCameraChannel.DisableStreamType(ChannelStreamTypes.AlternativeSound);
            }

            return rtCameraChannel;
        }

        public event Action<Guid> RtChannelAdded;

        public event Action<Guid> RtChannelRemoving;

        public event Action<Guid> RtChannelRemoved;

        public event Action<Guid> RtChannelStoped;

        public event Action<Guid> RtChannelStarted;

        /// <summary>
        /// Handles PasswordMismatch from the holder by removing every channel cached for the
        /// affected user.
        /// </summary>
        void OnPasswordMismatch(object sender, PasswordMismatchEventArgs passwordMismatchEventArgs)
        {
            RemoveRtChannelsForUser(passwordMismatchEventArgs.UserId);
        }
    }
}
