/*
 * Supplies the multi-channel check for archive sound recording. It reads two numbers from the
 * archive settings: the channels that have sound recording active, and all channels, reached
 * through the general settings.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
    class ArchiveSoundRecIsActiveMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelArchiveSettings _channelArchiveSettings;

        public ArchiveSoundRecIsActiveMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
        {
            _channelArchiveSettings = channelArchiveSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            // A null count is returned unchanged.
            return _channelArchiveSettings.GetCountOfChannelsWithSoundRecIsActive();
        }

        public int GetAllChannelsCount()
        {
            return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
