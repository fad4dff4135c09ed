/*
 * Supplies the multi-channel check for the archive stream type. It counts the channels that use
 * the stream type currently selected in the archive settings and reports that alongside the total
 * channel count.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
    class ArchiveStreamTypeMultiChannelValidator : IMultiChannelValidator
    {
        private readonly IChannelArchiveSettings _channelArchiveSettings;

        public ArchiveStreamTypeMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
        {
            _channelArchiveSettings = channelArchiveSettings;
        }

        public int? GetCountOfChannelsWithFeatureEnabled()
        {
            // With no stream type selected the count is 0, not null, so no channel is reported as
            // matching.
            if (!_channelArchiveSettings.ArchiveStreamType.HasValue)
            {
                return 0;
            }

            return _channelArchiveSettings.GetCountOfChannelsWithSelectedStreamForArchive(_channelArchiveSettings.ArchiveStreamType.Value);
        }

        public int GetAllChannelsCount()
        {
            return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
        }
    }
}
