/*
 * Supplies the multi-channel check for the main stream format. It counts the channels whose main
 * stream uses the format fixed at construction and pairs that with the total channel count from
 * the general settings.
 */
using Gardalor.Config;

namespace Configurator.SettingsValidator.Connection
{
    internal class StreamMainFormatMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        /// <summary>
        /// Chosen once in the constructor, so checking a different format needs a new instance.
        /// </summary>
        private readonly VideoStreamFormats _selectedStreamMainFormat;

        public StreamMainFormatMultiChannelValidator(
            IChannelConnectionSettings channelConnectionSettings, VideoStreamFormats selectedStreamMainFormat)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _selectedStreamMainFormat = selectedStreamMainFormat;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            // Only channels whose main format equals the stored one are counted.
            return _channelConnectionSettings.GetCountOfChannelsWithSelectedMainStreamFormat(_selectedStreamMainFormat);
        }

        public int GetAllChannelsCount()
        {
            return _channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
