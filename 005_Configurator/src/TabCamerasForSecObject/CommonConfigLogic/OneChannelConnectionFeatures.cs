/*
 * Reports which connection features a channel's device type supports by passing its DevTypeId to
 * IDeviceInfoProvider; the channel's own settings are not consulted. The two format checks test
 * whether the requested format is in the list of main or alternative stream formats that the
 * provider gives for that device type.
 */
using Gardalor.Config;
using System.Linq;
using Gardalor.RealTimeFrameProviding;
using Configurator.Common;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    class OneChannelConnectionFeatures : IOneChannelConnectionFeatures
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public OneChannelConnectionFeatures(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public bool IsAltStreamSupported(SecChannel secChannel)
        {
            return _deviceInfoProvider.AlternativeStreamIsSupported(secChannel.DevTypeId);
        }

        public bool IsSoundSupported(SecChannel secChannel)
        {
            return _deviceInfoProvider.SoundIsSupported(secChannel.DevTypeId);
        }

        public bool IsOutputSoundSupported(SecChannel secChannel)
        {
            return _deviceInfoProvider.OutputSoundIsSupported(secChannel.DevTypeId);
        }

        public bool IsPtzSupported(SecChannel secChannel)
        {
            return _deviceInfoProvider.PtzIsSupported(secChannel.DevTypeId);
        }

        public bool IsIoSupported(SecChannel secChannel)
        {
            return _deviceInfoProvider.IoIsSupported(secChannel.DevTypeId);
        }

        public bool IsMainStreamFormatSupported(SecChannel secChannel, VideoStreamFormats streamFormat)
        {
            // LINQ Contains returns false whenever the provider's list lacks the format, including
            // when the list is empty.
            return _deviceInfoProvider.GetMainVideoStreamFormats(secChannel.DevTypeId).Contains(streamFormat);
        }

        public bool IsAltStreamFormatSupported(SecChannel secChannel, VideoStreamFormats streamFormat)
        {
            return _deviceInfoProvider.GetAltVideoStreamFormats(secChannel.DevTypeId).Contains(streamFormat);
        }
    }
}
