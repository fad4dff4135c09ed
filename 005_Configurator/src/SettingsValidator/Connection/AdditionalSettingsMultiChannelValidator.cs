/*
 * Supplies the multi-channel check for additional connection settings. The enabled count is the
 * number of channels with Narrow active, taken from the general settings, and it is paired with
 * the total channel count.
 */
namespace Configurator.SettingsValidator.Connection
{
    class AdditionalSettingsMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;

        public AdditionalSettingsMultiChannelValidator(IChannelConnectionSettings channelConnectionSettings)
        {
            _channelConnectionSettings = channelConnectionSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelConnectionSettings.ChannelGeneralSettings.GetCountOfChannelsWithNarrowActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
