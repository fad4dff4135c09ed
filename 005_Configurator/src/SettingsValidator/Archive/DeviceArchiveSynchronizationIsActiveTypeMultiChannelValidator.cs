/*
 * Multi-channel check for device archive synchronisation: it reports how many channels have it
 * active, out of all channels in the general settings, and reads both counts from the settings on
 * each call.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
	internal class DeviceArchiveSynchronizationIsActiveTypeMultiChannelValidator : IMultiChannelValidator
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;

		public DeviceArchiveSynchronizationIsActiveTypeMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
		{
			_channelArchiveSettings = channelArchiveSettings;
		}

		public int? GetCountOfChannelsWithFeatureEnabled()
		{
			return _channelArchiveSettings.DeviceArchiveSettings.GetCountOfChannelsWithArchiveSyncIsActive();
		}

		public int GetAllChannelsCount()
		{
			return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
		}
	}
}
