using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Configurator.TabCameras.CommonConfigLogic;

namespace Configurator.TabCamerasForSecObject.CommonConfigLogic
{
	/// <summary>
	/// Analytics settings for several channels. Every value is null ("mixed") and read-only; only
	/// the general settings are tied to the channels.
	/// </summary>
	internal class MultiChannelAnalyticsSettings : IChannelAnalyticsSettings
	{
		private readonly bool? _isDeviceMotionDetectorActive;
		private readonly bool? _isSoundActive;
		private readonly StreamTypes? _analyseStreamType;

		public MultiChannelAnalyticsSettings(List<SecChannel> secChannels)
		{
			ChannelGeneralSettings = new MultiChannelGeneralSettings(secChannels);
			_isDeviceMotionDetectorActive = null;
			_isSoundActive = null;
			_analyseStreamType = null;
		}

		public IChannelGeneralSettings ChannelGeneralSettings { get; }

		public bool? IsDeviceMotionDetectorActive => _isDeviceMotionDetectorActive;

		public bool? IsSoundActive => _isSoundActive;

		public StreamTypes? AnalyseStreamType => _analyseStreamType;
	}
}
