/*
 * Supplies group-edit counts for the device motion detector option. The count is chosen by the
 * option's current value, and the total is read from the general settings.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class DeviceMotionDetectorIsActiveMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;


        public DeviceMotionDetectorIsActiveMultiChannelValidator(
            IChannelMotionDetectionSettings channelMotionDetectionSettings)
        {
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
        }


        /// <summary>
        /// True gives the number of channels with the device detector on. False gives the total
        /// minus the channels with the motion detector active, for example 12 - 5 = 7. Null gives
        /// 0.
        /// </summary>
        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            if (_channelMotionDetectionSettings.IsDeviceMotionDetectorActive == true)
                return _channelMotionDetectionSettings.GetCountOfChannelsWithDeviceMotionDetectorActive();

            if (_channelMotionDetectionSettings.IsDeviceMotionDetectorActive == false)
            {
                int channelsWithActiveMotionDetector =
                    _channelMotionDetectionSettings.GetCountOfChannelsWithMotionDetectorIsActive();
                return _channelMotionDetectionSettings.ChannelGeneralSettings.GetAllChannelsCount() - channelsWithActiveMotionDetector;
            }

            return 0;
        }

        public int GetAllChannelsCount()
        {
            return _channelMotionDetectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
