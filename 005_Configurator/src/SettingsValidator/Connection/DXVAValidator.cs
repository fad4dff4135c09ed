/*
 * Supplies the multi-channel check for DXVA: the count of channels where it is active and the
 * total channel count, taken from the connection settings and the general settings behind them.
 */
using GUISDK.Validators;

namespace Configurator.SettingsValidator.Connection
{
    internal class DXVAValidator : IMultiChannelValidator
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;

        public DXVAValidator(IChannelConnectionSettings channelConnectionSettings)
        {
            _channelConnectionSettings = channelConnectionSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelConnectionSettings.GetCountOfChannelsWithDxvaIsActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
