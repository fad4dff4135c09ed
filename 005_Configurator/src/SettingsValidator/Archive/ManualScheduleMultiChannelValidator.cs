/*
 * Multi-channel check for archiving by schedule: it gives the number of channels whose archive
 * type is by schedule and the total channel count, queried on each call.
 */
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.SettingsValidator.Archive
{
	internal class ManualScheduleMultiChannelValidator : IMultiChannelValidator
	{
		private readonly IChannelArchiveSettings _channelArchiveSettings;

		public ManualScheduleMultiChannelValidator(IChannelArchiveSettings channelArchiveSettings)
		{
			_channelArchiveSettings = channelArchiveSettings;
		}

		public int? GetCountOfChannelsWithFeatureEnabled()
		{
			return _channelArchiveSettings.GetCountOfChannelsWithArchiveTypeBySchedule();
		}

		public int GetAllChannelsCount()
		{
			return _channelArchiveSettings.ChannelGeneralSettings.GetAllChannelsCount();
		}
	}
}
