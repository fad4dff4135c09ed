/*
 * Multi-channel check for the archive as a whole: it gives the number of channels with archiving
 * active and the total channel count, queried on each call.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
	internal class UseArchiveMultiChannelValidator : IMultiChannelValidator
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;

		public UseArchiveMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
		{
			_channelArchiveSettings = channelArchiveSettings;
		}

		public int? GetCountOfChannelsWithFeatureEnabled()
		{
			return _channelArchiveSettings.GetCountOfChannelsWithArchiveIsActive();
		}

		public int GetAllChannelsCount()
		{
			return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
		}
	}
}
