/*
 * Gives an OK/Cancel dialog the channel analytics settings object itself for binding, so edits go
 * straight to it; this class keeps no copy and overrides neither OK nor Cancel.
 */
using Configurator.Properties;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;

namespace Configurator.TabCameras.TabAnalyze
{
	[View(typeof(InteractiveSearchSettings))]
	class InteractiveSearchSettingsVm : ViewModelWithOkCancelOptions
	{
		public IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }

		public InteractiveSearchSettingsVm(string header, IChannelAnalyticsSettings channelAnalyticsSettings) : base(header)
		{
			ChannelAnalyticsSettings = channelAnalyticsSettings;
		}
	}
}
