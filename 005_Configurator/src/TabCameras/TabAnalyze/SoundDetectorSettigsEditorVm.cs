/*
 * Backs the sound detector profile editor dialog, where the view binds to SoundDetectorSettings
 * (the parameters object passed in) along with the channel, frame and device services it needs.
 * The constructor takes a Copy of those parameters, and TryProcessCancel puts that copy into the
 * channel analytics settings before the base cancel handling runs.
 */
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.RealTimeFrameProviding;
using Configurator.Properties;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;

namespace Configurator.TabCameras.TabAnalyze
{
	[View(typeof (SoundDetectorSettigsEditor))]
	class SoundDetectorSettigsEditorVm : ViewModelWithOkCancelOptions
	{
		public SoundDetectorParameters SoundDetectorSettings { get; }
		public IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }
		public IRtChannelsProvider RtChannelsProvider { get; }
		public IFrameDecodingService FrameDecodingService { get; }
		public IDevInfoProviderSettings DeviceInfoProvider { get; }
		private readonly SoundDetectorParameters _originSoundDetectorSettings;	//есть вероятность, что в процессе редактирования профиля детектора звуковых событий потребуется отвергнуть изменения

		public SoundDetectorSettigsEditorVm(string header, IChannelAnalyticsSettings channelAnalyticsSettings, IRtChannelsProvider rtChannelsProvider, IFrameDecodingService frameDecodingService, IDevInfoProviderSettings deviceInfoProvider, SoundDetectorParameters originSoundDetectorSettings)
			: base(header)
		{
			RtChannelsProvider = rtChannelsProvider;
			FrameDecodingService = frameDecodingService;
			// The copy is taken before any editing can happen, so it holds the parameters as they
			// were when the dialog opened.
			_originSoundDetectorSettings = originSoundDetectorSettings.Copy();
			SoundDetectorSettings = originSoundDetectorSettings;
			ChannelAnalyticsSettings = channelAnalyticsSettings;
			DeviceInfoProvider = deviceInfoProvider;
		}

		protected override bool TryProcessCancel()
		{
			ChannelAnalyticsSettings.SoundDetectorSettings = _originSoundDetectorSettings;
			return base.TryProcessCancel();
		}
	}
}
