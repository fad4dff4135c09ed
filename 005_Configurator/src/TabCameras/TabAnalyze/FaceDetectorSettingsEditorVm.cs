/*
 * Edits the channel's face detector mode in an OK/Cancel dialog. The constructor copies the
 * current mode into the bindable FaceDetectorMode, and only TryProcessOkAsync writes the edited
 * value back to the settings.
 */
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.Properties;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;

namespace Configurator.TabCameras.TabAnalyze
{
	[View(typeof(FaceDetectorSettingsEditor))]
	class FaceDetectorSettingsEditorVm : ViewModelWithOkCancelOptions
	{
		private readonly IChannelAnalyticsSettings _channelAnalyticsSettings;
		public FdModes FaceDetectorMode { get { return NotifyPropertyGet(() => FaceDetectorMode); } set { NotifyPropertySet(() => FaceDetectorMode, value); } }

		public FaceDetectorSettingsEditorVm(string header, IChannelAnalyticsSettings channelAnalyticsSettings) : base(header)
		{
			FaceDetectorMode = channelAnalyticsSettings.FaceDetectorMode;
			_channelAnalyticsSettings = channelAnalyticsSettings;
		}

		protected override Task<bool> TryProcessOkAsync()
		{
			// The settings are written before the base OK handling runs, so they already hold the
			// new mode when OK completes.
			_channelAnalyticsSettings.FaceDetectorMode = FaceDetectorMode;
			return base.TryProcessOkAsync();
		}
	}
}
