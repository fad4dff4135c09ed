/*
 * Multi-channel check for device archive correction: it reports how many channels have it active,
 * out of all channels in the general settings, and reads both counts from the settings on each
 * call.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
	internal class SdVideoCorrectionIsActiveTypeMultiChannelValidator : IMultiChannelValidator
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;

		public SdVideoCorrectionIsActiveTypeMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
		{
			_channelArchiveSettings = channelArchiveSettings;
		}

		public int? GetCountOfChannelsWithFeatureEnabled()
		{
			return _channelArchiveSettings.DeviceArchiveSettings.GetCountOfChannelsWithArchiveCorrectionIsActive();
		}

		public int GetAllChannelsCount()
		{
			return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
		}
	}
}
