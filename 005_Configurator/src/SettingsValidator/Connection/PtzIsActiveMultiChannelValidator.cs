/*
 * Supplies the multi-channel check for PTZ: the count of channels where PTZ is active and the
 * total channel count, both read directly from the camera feature settings passed in.
 */
namespace Configurator.SettingsValidator.Connection
{
    class PtzIsActiveMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelCameraFeaturesSettings _channelConnectionSettings;

        public PtzIsActiveMultiChannelValidator(IChannelCameraFeaturesSettings channelConnectionSettings)
        {
            _channelConnectionSettings = channelConnectionSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelConnectionSettings.GetCountOfChannelsWithPtzActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelConnectionSettings.GetAllChannelsCount();
        }
    }
}
