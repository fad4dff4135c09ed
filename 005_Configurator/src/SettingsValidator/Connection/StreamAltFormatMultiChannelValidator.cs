/*
 * Supplies the multi-channel check for the alternative stream format. It counts the channels whose
 * alternative stream uses the format fixed at construction and pairs that with the total channel
 * count from the general settings.
 */
using Gardalor.Config;

namespace Configurator.SettingsValidator.Connection
{
    internal class StreamAltFormatMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        /// <summary>
        /// Chosen once in the constructor, so checking a different format needs a new instance.
        /// </summary>
        private readonly VideoStreamFormats _selectedStreamAltFormat;

        public StreamAltFormatMultiChannelValidator(
            IChannelConnectionSettings channelConnectionSettings, VideoStreamFormats selectedStreamAltFormat)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _selectedStreamAltFormat = selectedStreamAltFormat;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            // Only channels whose alternative format equals the stored one are counted.
            return _channelConnectionSettings.GetCountOfChannelsWithSelectedAltStreamFormat(_selectedStreamAltFormat);
        }

        public int GetAllChannelsCount()
        {
            return _channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
