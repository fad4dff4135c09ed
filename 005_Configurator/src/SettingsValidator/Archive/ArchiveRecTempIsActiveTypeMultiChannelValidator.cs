/*
 * Supplies the multi-channel check for the rec-temp-active setting. The enabled count and the
 * total count are both read through the same archive settings object, so they describe the same
 * set of channels.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
    class ArchiveRecTempIsActiveTypeMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelArchiveSettings _channelArchiveSettings;

        public ArchiveRecTempIsActiveTypeMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
        {
            _channelArchiveSettings = channelArchiveSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            return _channelArchiveSettings.GetCountOfChannelsWithArchiveRecTempIsActive();
        }

        public int GetAllChannelsCount()
        {
            // The total comes from the general settings reached through the archive settings; this
            // class stores no count of its own.
            return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
