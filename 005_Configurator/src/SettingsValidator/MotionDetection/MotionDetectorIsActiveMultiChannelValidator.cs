/*
 * Supplies group-edit counts for the motion detector option, both read from the motion-detection
 * settings: channels with it active, and all channels.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class MotionDetectorIsActiveMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;


        public MotionDetectorIsActiveMultiChannelValidator(
            IChannelMotionDetectionSettings channelMotionDetectionSettings)
        {
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
        }


        /// <summary>
        /// Passed through without adjustment. ApplyingChannelsCountValidator subtracts it from the
        /// total when the feature is turned off.
        /// </summary>
        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelMotionDetectionSettings.GetCountOfChannelsWithMotionDetectorIsActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelMotionDetectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
