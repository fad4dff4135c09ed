/*
 * Applies camera feature switches (sound, transmit sound, PTZ and I/O processing) and the sound
 * volume to a group of SecChannel objects at once. Each nullable flag setter stores the value and,
 * when it is not null, pushes it at once. True sets each channel to its
 * IOneChannelConnectionFeatures support result. False turns the feature off, except that doorphone
 * channels keep sound, transmit sound and I/O. The counters read the channels' own flags, not the
 * stored group values.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    internal class MultiChannelCameraFeaturesSettings : IChannelCameraFeaturesSettings
    {
        private readonly IOneChannelConnectionFeatures _channelConnectionFeatures;

        /// <summary>
        /// Null means no common choice, and no channel is changed.
        /// </summary>
        private bool? _isSoundActive;
        private bool? _isTransmitSoundActive;
        private bool? _isPtzActive;
        private bool? _isIoProcessingActive;

        public MultiChannelCameraFeaturesSettings(List<SecChannel> secChannels, IOneChannelConnectionFeatures channelConnectionFeatures)
        {
            SecChannels = secChannels;
            _isIoProcessingActive = null;
            _isPtzActive = null;
            _isSoundActive = null;
            _isTransmitSoundActive = null;
            _channelConnectionFeatures = channelConnectionFeatures;
        }

        public List<SecChannel> SecChannels { get; }

        public PanoramicMode PanoramicMode
        {
            // Accepts and discards the value; there is no getter.
            set { }
        }

        /// <summary>
        /// The channels' common volume (0 when they differ); a volume set goes to every channel.
        /// </summary>
        public int SoundVolume
        {
            // An empty list gives a distinct count of 0 and so returns 0 without reading
            // SecChannels[0]. Volumes 40, 40 give 40; 40, 60 give 0.
            get { return SecChannels.Select(ch => ch.SoundVolume).Distinct().Count() == 1 ? SecChannels[0].SoundVolume : 0; }
            set
            {
                foreach (var ch in SecChannels)
                {
                    ch.SoundVolume = value;
                }
            }
        }

        public bool? IsSoundActive
        {
            get { return _isSoundActive; }
            set
            {
                _isSoundActive = value;
                if (!_isSoundActive.HasValue)
                {
                    return;
                }

                foreach (var ch in SecChannels)
                {
                    if (!_isSoundActive.Value)
                    {
                        // Doorphone channels keep sound on when the group turns it off.
                        if (!ch.IsDoorphone)
                            ch.IsSoundOn = false;
                    }
                    else
                    {
                        // Each channel is set to its IsSoundSupported result, so a channel without
                        // support ends up false.
                        var soundFeature = _channelConnectionFeatures.IsSoundSupported(ch);
                        ch.IsSoundOn = soundFeature;
                    }
                }
            }
        }


        public bool? IsTransmitSoundActive
        {
            get { return _isTransmitSoundActive; }
            set
            {
                _isTransmitSoundActive = value;
                if (!_isTransmitSoundActive.HasValue)
                {
                    return;
                }

                foreach (var ch in SecChannels)
                {
                    if (!_isTransmitSoundActive.Value)
                    {
                        if (!ch.IsDoorphone)
                            ch.IsTransmitSoundOn = false;
                    }
                    else
                    {
                        var transmitSoundFeature = _channelConnectionFeatures.IsOutputSoundSupported(ch);
                        ch.IsTransmitSoundOn = transmitSoundFeature;
                    }
                }
            }
        }

        public bool? IsPtzActive
        {
            get { return _isPtzActive; }
            set
            {
                _isPtzActive = value;
                if (!_isPtzActive.HasValue)
                {
                    return;
                }

                foreach (var ch in SecChannels)
                {
                    if (!_isPtzActive.Value)
                    {
                        // No doorphone exception here, unlike sound, transmit sound and I/O: PTZ
                        // is cleared on every channel.
                        ch.IsPTZ = false;
                    }
                    else
                    {
                        var ptzFeature = _channelConnectionFeatures.IsPtzSupported(ch);
                        ch.IsPTZ = ptzFeature;
                    }
                }
            }
        }

        public bool? IsIoProcessingActive
        {
            get { return _isIoProcessingActive; }
            set
            {
                _isIoProcessingActive = value;
                if (!_isIoProcessingActive.HasValue)
                {
                    return;
                }

                foreach (var ch in SecChannels)
                {
                    if (!_isIoProcessingActive.Value)
                    {
                        if (!ch.IsDoorphone)
                            ch.IsIOProcessingOn = false;
                    }
                    else
                    {
                        var ioProcFeature = _channelConnectionFeatures.IsIoSupported(ch);
                        ch.IsIOProcessingOn = ioProcFeature;
                    }
                }
            }
        }
        /// <summary>
        /// Counts every channel with the flag set, regardless of whether its archive is enabled.
        /// </summary>
        public int GetCountOfChannelsWithTransmitSoundActive()
        {
            return SecChannels.Count(channel => channel.IsTransmitSoundOn);
        }

        public int GetCountOfChannelsWithPtzActive()
        {
            return SecChannels.Count(channel => channel.IsPTZ);
        }

        public int GetCountOfChannelsWithIoActive()
        {
            return SecChannels.Count(channel => channel.IsIOProcessingOn);
        }

        public int GetAllChannelsCount()
        {
            return SecChannels.Count;
        }

        public int GetCountOfChannelsWithSoundActive()
        {
            return SecChannels.Count(channel => channel.IsSoundOn);
        }
    }
}
