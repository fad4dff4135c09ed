/*
 * Serves real-time camera channels to configurator code while holding a single channel at a time.
 * A request looks the camera up in the channels config. When that definition differs from the held
 * one, the held channel is replaced by a new channel with a camera service built for the
 * definition; otherwise the same instance is returned. Requests for an unknown camera, or made
 * before any config exists, return null and leave the held channel unchanged.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

namespace Configurator
{
    internal class ConfiguratorRtChannelProvider : IRtChannelsProvider, IService
    {
        private readonly IChannelsConfigReader _channelsConfigReader;
        /// <summary>
        /// Exposes whichever channel is currently held, including the initial one that has no
        /// definition.
        /// </summary>
        internal RealTimeCameraChannel ServerChannel => _rtChannel;

        public ConfiguratorRtChannelProvider(IChannelsConfigReader channelsConfigReader)
        {
            if (channelsConfigReader == null)
            {
                // A null reader is rejected at construction, so the lookups below can use it
                // without a check.
                throw new ArgumentNullException(nameof(channelsConfigReader));
            }

            _channelsConfigReader = channelsConfigReader;
        }

        public event Action<Guid> RtChannelAdded;
        public event Action<Guid> RtChannelRemoving;
        public event Action<Guid> RtChannelRemoved;
        public event Action<Guid> RtChannelStoped;
        public event Action<Guid> RtChannelStarted;

        /// <summary>
        /// The initial channel has no ChDef, so the first successful request always replaces it.
        /// </summary>
        private RealTimeCameraChannel _rtChannel = new RealTimeCameraChannel(true, true);

        public bool IsRealTimeCameraChannelExist(Guid channelId)
        {
            // Exists only if the held channel is this camera; the initial channel has no
            // definition yet, so this call returns false before any camera has been requested.
            return _rtChannel != null && _rtChannel.ChDef != null && _rtChannel.ChDef.Id == channelId;
        }

        public RealTimeCameraChannel GetRealTimeCameraChannel(Guid channelId)
        {
            if (!_channelsConfigReader.ConfigExists)
            {
                return null;
            }

            // Взять из статического конфига, а не из _rtChannel
            ChannelFullConfig channelFullConfig = _channelsConfigReader.FindChannelConfig(channelId);
            if (channelFullConfig == null)
            {
                return null;
            }

            SecChannel ch = channelFullConfig.ChDef;
            // For example, requesting camera A and then camera B replaces the held channel twice.
            // Requesting B again with an unchanged definition returns the same instance, while an
            // edited B definition builds a new channel.
            if (CheckSecChannelChanged(ch))
            {
                _rtChannel = new RealTimeCameraChannel(true, false)
                {
                    CameraService = CameraServiceFactory.GetInstance().ConstructCameraService(ch)
                    , ChDef = ConstructionHelper.CreateNewInstance(ch)
                };
            }

            return _rtChannel;
        }

        public IEnumerable<RealTimeCameraChannel> GetAllRealTimeCameraChannels()
        {
            // Always a one-element list with the current channel, even before any camera has been
            // requested.
            return new List<RealTimeCameraChannel>() { _rtChannel };
        }

        private bool CheckSecChannelChanged(SecChannel ch)
        {
            // A held channel without a definition always counts as changed.
            bool changed = _rtChannel.ChDef == null;
            if (!changed)
            {
                // ChDef.ChannelDetailsString не заполняется из MockChannelDetails, поэтому сериализуем ChDef
                var currRtChDefBytes = SerializationHelper.Serialize(_rtChannel.ChDef);
                var chDefBytes = SerializationHelper.Serialize(ch);
                // Definitions are compared by their serialized bytes, so any difference in a
                // serialized field counts as a change.
                changed = !EqualityHelper.AreBytesEquals(currRtChDefBytes, chDefBytes);
            }

            return changed;
        }
    }
}
