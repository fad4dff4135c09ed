/*
 * Presents a whole group of channels as if it were one device, so editors written for a single
 * device can take a group. It wraps another IDeviceInfoProvider and ignores the devTypeId argument
 * of every method. Instead, each answer is combined over the stored channels' own device types.
 * Yes/no features are true when any channel's device has them, and format and speed lists are
 * unions. Names and connection types are kept only when every channel agrees. A few answers are
 * fixed constants rather than asked of the devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using MelneDorSDK;

namespace Configurator.TabCamerasForSecObject
{
    internal class ObjectFeaturesInfoProvider : IDeviceInfoProvider
    {
        /// <summary>
        /// The list passed in is kept by reference, not copied, so later changes to it change these
        /// answers.
        /// </summary>
        private readonly List<SecChannel> _secChannels;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public ObjectFeaturesInfoProvider(List<SecChannel> secChannels, IDeviceInfoProvider deviceInfoProvider)
        {
            _secChannels = secChannels;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public bool DeviceIsDvr(Guid devTypeId)
        {
            // One matching device is enough, so a group of two cameras and one DVR reports true;
            // an empty channel list reports false. The other Any-based checks below work the same
            // way.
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
        /// Fixed answers for the group, not asked of the devices: no panoramic modes or washer,
        /// while SD video correction, stabilization, archive and concurrent storage access are
        /// reported as available.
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

        public List<VideoStreamFormats> GetMainVideoStreamFormats(Guid devTypeId)
        {
            // Union kept in first-seen order, with Contains skipping duplicates: formats X and Y
            // on the first channel and Y and Z on the second give X, Y, Z.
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

        /// <summary>
        /// Same first-seen union as GetMainVideoStreamFormats, over the alternative stream.
        /// </summary>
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

        public DeviceStorageType GetDeviceStorageType(Guid devTypeId)
        {
            // Fixed to SD for any group.
            return DeviceStorageType.SD;
        }

        /// <summary>
        /// Union of the playback speeds of all channels' devices, in ascending order.
        /// </summary>
        public double[] GetArchivePlaybackSpeeds(Guid devTypeId)
        {
            // A device returning null contributes no speeds, so speeds 1, 2 on one channel and 2,
            // 4 on another give 1, 2, 4.
            return _secChannels.SelectMany(secChannel => _deviceInfoProvider.GetArchivePlaybackSpeeds(secChannel.DevTypeId) ?? new double[0]).Distinct().OrderBy(speed => speed).ToArray();
        }

        /// <summary>
        /// The brand, model and connection type that all channels share; empty (null for the type) when they differ.
        /// </summary>
        public string GetDeviceBrandName(Guid devTypeId)
        {
            return GetCommon(secChannel => _deviceInfoProvider.GetDeviceBrandName(secChannel.DevTypeId)) ?? string.Empty;
        }

        public string GetDeviceModelName(Guid devTypeId)
        {
            return GetCommon(secChannel => _deviceInfoProvider.GetDeviceModelName(secChannel.DevTypeId)) ?? string.Empty;
        }

        public NetworkConnectionTypes? TryFindNetworkConnectionType(Guid devTypeId, VideoStreamFormats streamFormat)
        {
            // Here T is a nullable enum, so a disagreement or an empty group yields null rather
            // than an enum member.
            return GetCommon(secChannel => _deviceInfoProvider.TryFindNetworkConnectionType(secChannel.DevTypeId, streamFormat));
        }

        public string GetMainConnectionTypeDescription(Guid devTypeId, VideoStreamFormats streamFormat)
        {
            return GetCommon(secChannel => _deviceInfoProvider.GetMainConnectionTypeDescription(secChannel.DevTypeId, streamFormat)) ?? string.Empty;
        }

        /// <summary>
        /// A group has no panoramic modes (PanoramicModesAreSupported), nor one device's parameters or ports.
        /// </summary>
        public PanoramicMode[] GetPanoramicModes(Guid devTypeId)
        {
            return new PanoramicMode[0];
        }

        public Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>> GetDeviceParametersMap(Guid devTypeId)
        {
            return new Dictionary<StreamTypes, Dictionary<VideoStreamFormats, DeviceParameters>>();
        }

        public Dictionary<int, ExternalNetworkPortInfo> GetExternalNetworkPorts(Guid devTypeId, IChannelConnectionSettings channelConnectionSettings)
        {
            return new Dictionary<int, ExternalNetworkPortInfo>();
        }

        /// <summary>
        /// Collapses per-channel values with Distinct, which uses default equality, and returns the
        /// value only when exactly one remains. Brands A, A give A, while A, B or an empty channel
        /// list give default(T), which is null for strings. If every channel returns null, that
        /// null is the single value.
        /// </summary>
        private T GetCommon<T>(Func<SecChannel, T> value)
        {
            var values = _secChannels.Select(value).Distinct().ToList();
            return values.Count == 1 ? values[0] : default(T);
        }
    }
}
