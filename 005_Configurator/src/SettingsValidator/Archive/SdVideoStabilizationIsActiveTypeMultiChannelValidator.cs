/*
 * Multi-channel check for device archive stabilisation: it reports how many channels have it
 * active, out of all channels in the general settings, and reads both counts from the settings on
 * each call.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
	internal class SdVideoStabilizationIsActiveTypeMultiChannelValidator : IMultiChannelValidator
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;

		public SdVideoStabilizationIsActiveTypeMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
		{
			_channelArchiveSettings = channelArchiveSettings;
		}

		public int? GetCountOfChannelsWithFeatureEnabled()
		{
			return _channelArchiveSettings.DeviceArchiveSettings.GetCountOfChannelsWithArchiveStabilizationIsActive();
		}

		public int GetAllChannelsCount()
		{
			return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
		}
	}
}
