/*
 * View model for the IoTest view that passes its header to the base class and otherwise only
 * exposes the camera feature settings, real-time channel provider and basic settings view model it
 * is given.
 */
using Gardalor.RealTimeFrameProviding;
using GUISDK.GuiEngine;
using Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
	[View(typeof(IoTest))]
	internal class IoTestVm : ViewModelWithOkCancelOptions
	{
		public IRtChannelsProvider RtChannelsProvider { get; }
		public BasicCameraSettingsVm BasicCameraSettingsVm { get; }
		public CameraFeaturesSettings CameraFeaturesSettings { get; }

		public IoTestVm(string header, CameraFeaturesSettings cameraFeaturesSettings, IRtChannelsProvider rtChannelsProvider, BasicCameraSettingsVm basicCameraSettingsVm) : base(header)
		{
			RtChannelsProvider = rtChannelsProvider;
			BasicCameraSettingsVm = basicCameraSettingsVm;
			CameraFeaturesSettings = cameraFeaturesSettings;
		}
	}
}
