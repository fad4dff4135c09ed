/*
 * Supplies group-edit counts for the stream chosen for motion analysis: the number of channels
 * analysing that same stream type, and the total channel count.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.MotionDetection
{
    internal class AnalyseStreamTypeMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelMotionDetectionSettings _channelMotionDetectionSettings;


        public AnalyseStreamTypeMultiChannelValidator(IChannelMotionDetectionSettings channelMotionDetectionSettings)
        {
            _channelMotionDetectionSettings = channelMotionDetectionSettings;
        }


        /// <summary>
        /// A null AnalyseStreamType gives 0 rather than null, so ApplyingChannelsCountValidator
        /// still produces a count. Otherwise the settings count the channels analysing the selected
        /// type.
        /// </summary>
        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            var selectedDetectingStreamType = _channelMotionDetectionSettings.AnalyseStreamType;
            if (selectedDetectingStreamType == null)
                return 0;

            int countOfChannelsWithStreamForAnalyse =
                _channelMotionDetectionSettings.GetCountOfChannelsWithSelectedStreamForAnalyse(selectedDetectingStreamType.Value);
            return countOfChannelsWithStreamForAnalyse;
        }

        public int GetAllChannelsCount()
        {
            return _channelMotionDetectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
