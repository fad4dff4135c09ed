/*
 * Supplies group-edit counts for the alternative decoder setting, both read from the connection
 * settings: how many channels have it active and how many channels there are.
 * ApplyingChannelsCountValidator compares these two counts.
 */
using Configurator.SettingsValidator;

namespace Configurator.SettingsValidator.Connection
{
    internal class AlternativeDecoderValidator : IMultiChannelValidator
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;


        public AlternativeDecoderValidator(IChannelConnectionSettings channelConnectionSettings)
        {
            _channelConnectionSettings = channelConnectionSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelConnectionSettings.GetCountOfChannelsWithAltDecoderIsActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
