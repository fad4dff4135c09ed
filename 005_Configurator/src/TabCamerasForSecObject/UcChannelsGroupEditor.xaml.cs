using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.TabCameras;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using MelneDorSDK;

namespace Configurator.TabCamerasForSecObject
{
    /// <summary>
    /// Answers feature questions for a whole group of channels. The devTypeId argument is ignored:
    /// most checks return true if any channel's device type has the feature. For example, with one
    /// PTZ camera and two fixed cameras, PtzIsSupported is true.
    /// </summary>
    internal class ObjectFeaturesInfoProvider : IDeviceInfoProvider
    {
        private readonly List<SecChannel> _secChannels;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public ObjectFeaturesInfoProvider(List<SecChannel> secChannels, IDeviceInfoProvider deviceInfoProvider)
        {
            _secChannels = secChannels;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public bool DeviceIsDvr(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.DeviceIsDvr(secChannel.DevTypeId));
        }

        public bool DeviceIsVideoServer(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.DeviceIsVideoServer(secChannel.DevTypeId));
        }

        public bool DeviceIsDoorphone(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.DeviceIsDoorphone(secChannel.DevTypeId));
        }

        public bool IsServerStartChannelFromOne(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.IsServerStartChannelFromOne(secChannel.DevTypeId));
        }

        public bool MotionDetectionIsSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.MotionDetectionIsSupported(secChannel.DevTypeId));
        }

        public bool AlternativeStreamIsSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.AlternativeStreamIsSupported(secChannel.DevTypeId));
        }

        public bool MainSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.MainSoundIsSupported(secChannel.DevTypeId, streamFormat));
        }

        public bool AltSoundIsSupported(Guid devTypeId, VideoStreamFormats streamFormat)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.AltSoundIsSupported(secChannel.DevTypeId, streamFormat));
        }

        public bool IoIsSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.IoIsSupported(secChannel.DevTypeId));
        }

        /// <summary>
        /// These answers are fixed for the group and do not depend on the channels.
        /// </summary>
        public bool PanoramicModesAreSupported(Guid devTypeId)
        {
            return false;
        }

        public bool SoundIsSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.SoundIsSupported(secChannel.DevTypeId));
        }

        public bool OutputSoundIsSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.OutputSoundIsSupported(secChannel.DevTypeId));
        }

        public bool WasherIsSupported(Guid devTypeId)
        {
            return false;
        }

        public bool PtzIsSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.PtzIsSupported(secChannel.DevTypeId));
        }

        public bool SdVideoCorrectionIsSupported(Guid devTypeId)
        {
            return true;
        }

        public bool SdVideoStabilizationIsSupported(Guid devTypeId)
        {
            return true;
        }

        public bool ArchiveIsSupported(Guid devTypeId)
        {
            return true;
        }

        public bool StorageConcurrentAccessIsSupported(Guid devTypeId)
        {
            return true;
        }

        public bool OnlyCamerasAreSupported(Guid devTypeId)
        {
            return _secChannels.Any(secChannel => _deviceInfoProvider.OnlyCamerasAreSupported(secChannel.DevTypeId));
        }

        /// <summary>
        /// Union of the formats of all channels, in order of first appearance, without duplicates.
        /// For example, channels offering {A, B} and {B, C} give {A, B, C}. An empty channel list
        /// gives an empty list.
        /// </summary>
        public List<VideoStreamFormats> GetMainVideoStreamFormats(Guid devTypeId)
        {
            var ret = new List<VideoStreamFormats>();
            foreach (var secChannel in _secChannels)
            {
                foreach (var videoStreamFormat in _deviceInfoProvider.GetMainVideoStreamFormats(secChannel.DevTypeId))
                {
                    if(ret.Contains(videoStreamFormat)) continue;
                    ret.Add(videoStreamFormat);
                }
            }
            return ret;
        }

        public List<VideoStreamFormats> GetAltVideoStreamFormats(Guid devTypeId)
        {
            var ret = new List<VideoStreamFormats>();
            foreach (var secChannel in _secChannels)
            {
                foreach (var videoStreamFormat in _deviceInfoProvider.GetAltVideoStreamFormats(secChannel.DevTypeId))
                {
                    if(ret.Contains(videoStreamFormat)) continue;
                    ret.Add(videoStreamFormat);
                }
            }
            return ret;
        }

        /// <summary>
        /// Fixed answer for the group, whatever the channels' devices are.
        /// </summary>
        public DeviceStorageType GetDeviceStorageType(Guid devTypeId)
        {
            return DeviceStorageType.Flash;
        }
    }
}
