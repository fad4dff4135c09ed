/*
 * Feeds the multi-channel check for the allow-change-archive-stream setting. It reports two
 * numbers from the shared archive settings: how many channels have the setting enabled, and how
 * many channels exist in total.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
    class AllowChangeArchiveStreamMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelArchiveSettings _channelArchiveSettings;

        public AllowChangeArchiveStreamMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
        {
            _channelArchiveSettings = channelArchiveSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            // A null count is passed back unchanged; no default replaces it.
            return _channelArchiveSettings.GetCountOfChannelsWithAllowChangeArchiveStream();
        }

        public int GetAllChannelsCount()
        {
            return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
