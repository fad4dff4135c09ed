/*
 * Decides motion-detection options for one channel from its flags, its device type and
 * IDeviceInfoProvider. CanUseInternalMotionDetector needs a channel that is not registrator-only
 * with its detector switched on, and it gates every option after it. The PerseeDeviceGuid device
 * type is excluded from several options. The analyze-temp and only-I-frame options exclude each
 * other: each is refused while the other is set.
 */
using Gardalor;
using Gardalor.Config;
using Configurator.Common;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
    class OneChannelMotionDetectorFeatures : IOneChannelMotionDetectorFeatures
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public OneChannelMotionDetectorFeatures(IDeviceInfoProvider deviceInfoProvider)
        {
            _deviceInfoProvider = deviceInfoProvider;
        }

        public bool CanTurnOnMotionDetector(SecChannel secChannel)
        {
            return !secChannel.IsOnlyRegistratorChannel;
        }

        public bool CanTurnOffMotionDetector(SecChannel secChannel)
        {
            // Channels of the PerseeDeviceGuid device type cannot switch motion detection off.
            return secChannel.DevTypeId != DeviceHelper.PerseeDeviceGuid;
        }

        public bool CanUseInternalMotionDetector(SecChannel secChannel)
        {
            return CanTurnOnMotionDetector(secChannel) && secChannel.IsMotionDetectorEnabled;
        }

        public bool CanUseDeviceMotionDetector(SecChannel secChannel)
        {
            // Device detection also needs the internal detector to be usable, so it is false
            // whenever CanUseInternalMotionDetector is false.
            var deviceMotionDetectionSupported = _deviceInfoProvider.MotionDetectionIsSupported(secChannel.DevTypeId) && secChannel.DevTypeId != DeviceHelper.PerseeDeviceGuid;
            var canUseInternalMotionDetector = CanUseInternalMotionDetector(secChannel);

            return deviceMotionDetectionSupported && canUseInternalMotionDetector;
        }

        public bool IsAltStreamTypeForAnalyseEnabled(SecChannel secChannel)
        {
            return IsInternalMotionDetectorActive(secChannel) && secChannel.UseAlternativeStream;
        }

        public bool IsMotionStartEndEventEnabled(SecChannel secChannel)
        {
            return CanUseInternalMotionDetector(secChannel) && secChannel.DevTypeId != DeviceHelper.PerseeDeviceGuid;
        }

        public bool IsInternalMotionDetectorActive(SecChannel secChannel)
        {
            // The internal detector counts as active only while the camera's own detector flag,
            // IsCamMDEnabled, is off.
            return CanUseInternalMotionDetector(secChannel) && !secChannel.IsCamMDEnabled;
        }

        public bool CanUseAnalyzeTemp(SecChannel secChannel)
        {
            return CanUseInternalMotionDetector(secChannel) && secChannel.DevTypeId != DeviceHelper.PerseeDeviceGuid && !secChannel.UseOnlyIFrame;
        }

        public bool CanUseOnlyIFrame(SecChannel secChannel)
        {
            // Looks at the stream chosen for analysis; a null settings object leaves the format
            // null, which then fails the MPEG4_Part2 check below.
            var channelStreamSettings = secChannel.AnalyseStreamType == StreamTypes.Alternative ? secChannel.AlternativeStreamSettings : secChannel.MainStreamSettings;
            var streamFormat = channelStreamSettings?.StreamFormat;

            if (!CanUseInternalMotionDetector(secChannel))
                return false;

            if (secChannel.DevTypeId == DeviceHelper.PerseeDeviceGuid)
                return false;

            // Only MPEG-4 Part 2 streams allow the only-I-frame option.
            if (streamFormat != VideoStreamFormats.MPEG4_Part2)
                return false;

            if (secChannel.IsUseAnalyzeTemp)
                return false;

            return true;
        }
    }
}
