/*
 * Supplies group-edit counts for generating motion start and end events, both from the
 * motion-detection settings: channels with it active, and the total.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class MotionStartEndIsActiveMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;


        public MotionStartEndIsActiveMultiChannelValidator(
            IChannelMotionDetectionSettings channelMotionDetectionSettings)
        {
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
        }


        /// <summary>
        /// ApplyingChannelsCountValidator uses this count directly when the option is turned on,
        /// and subtracts it from the total when it is turned off.
        /// </summary>
        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelMotionDetectionSettings.GetCountOfChannelsWithGeneratingMotionStartEndEventsIsActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelMotionDetectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
