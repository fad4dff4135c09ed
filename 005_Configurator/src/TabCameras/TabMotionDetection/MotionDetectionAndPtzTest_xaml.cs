/*
 * Runs a live motion-detection and PTZ test for one channel inside a real-time viewer. Initialize
 * sizes and configures the viewer, then, depending on the flags, starts a standalone test-mode
 * channel analyser fed by a CPU sync distributor and wires a PTZ controller into the channel's
 * command processor, and finally attaches an input controller. Dispose releases the analyser,
 * viewer, events receiver and input controller once, guarded by _disposed.
 */
extern alias ZenraRio;
using ChannelAnalyser2 = ZenraRio::ChannelAnalyser2;
using ImageCreator = ZenraRio::ImageCreator;
using ImageResizer = ZenraRio::ImageResizer;
using PreviewImageBuilder = ZenraRio::PreviewImageBuilder;
using static ZenraRio::FrameDecodingServiceExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace Configurator.TabCameras.TabMotionDetection
{
	/// <summary>
	/// Interaction logic for MotionDetectionAndPtzTest.xaml
	/// </summary>

	public partial class MotionDetectionAndPtzTest : UserControl, IDisposable, IComponentConnector
	{
		/// <summary>
		/// Device registry used only to build a camera service for PTZ channels that have none yet.
		/// </summary>
		private readonly Gardalor.IpDevices.Registration.DeviceRegistry _sdk;
		private ChannelAnalyser2 _analyser;
		private Gardalor.InputControllers.IInputController _inputController;
		private Gardalor.GUI.InputControllers.InputControllerEventsReceiver _inputControllerEventsReceiver;
		/// <summary>
		/// Set at the end of Dispose so repeated calls return immediately.
		/// </summary>
		private bool _disposed;
		public MotionDetectionAndPtzTest(Gardalor.IpDevices.Registration.DeviceRegistry sdk)
		{
			_sdk = sdk;
			InitializeComponent();
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			if (_analyser != null)
			{
				_analyser.Dispose();
			}
			// Viewer disposal goes through the invoking helper, while the analyser, receiver and
			// controller are released directly, the last two also having their fields cleared.
			GUISDK.Helpers.Invoking.BeginInvokeIfRequired(delegate
			{
				RtViewer.Dispose();
			});
			if (_inputControllerEventsReceiver != null)
			{
				_inputControllerEventsReceiver.Dispose();
				_inputControllerEventsReceiver = null;
			}
			if (_inputController != null)
			{
				_inputController.Dispose();
				_inputController = null;
			}
			_disposed = true;
		}

		internal async Task Initialize(Gardalor.Config.SecChannel chDef, double frameProportion, IFrameDecodingService frameDecodingService, bool useMotonDetection)
		{
			// Width is fixed at 480 and height follows the frame proportion, e.g. a proportion of
			// 4/3 gives a height of 360.
			RtViewer.Width = 480.0;
			RtViewer.Height = RtViewer.Width / frameProportion;
			// The params object goes to the viewer while still holding a default channel;
			// SetSecChannel below fills in chDef, and its properties read the channel on each
			// access.
			MdTestRtViewerInitParams mdTestRtViewerInitParams = new MdTestRtViewerInitParams();
			RtViewer.Initialize(mdTestRtViewerInitParams);
			Gardalor.GUI.RTViewerPlayParameters viewerPlayParameters = new Gardalor.GUI.RTViewerPlayParameters
			{
				IsDrawMotionRects = useMotonDetection,
				IsDrawSoundLevel = false
			};
			Gardalor.GUI.VideoViewerState state = new Gardalor.GUI.VideoViewerState
			{
				Config = 
				{
					PlayParameters = viewerPlayParameters
				}
			};
			RtViewer.ApplyState(state);
			// The context menu is offered only for PTZ channels tested without motion detection.
			bool useContextMenu = chDef.IsPTZ && !useMotonDetection;
			Gardalor.GUI.RtViewerSettings viewerSettings = new Gardalor.GUI.RtViewerSettings
			{
				DisplayMode = Gardalor.Config.ChannelDisplayModes.AutoStretch,
				IsForceDrawMotionRects = true,
				UseContextMenu = useContextMenu
			};
			RtViewer.ApplySettings(viewerSettings);
			RtViewer.ShowSelectedElements(true);
			mdTestRtViewerInitParams.SetSecChannel(chDef);
			RtViewer.GoToChannel(chDef.Id);
			Gardalor.RealTimeFrameProviding.RealTimeCameraChannel currentChannel = RtViewer.CurChannel;
			// The channel gets a fresh ServerEventReceiver; the analyser and the PTZ command
			// service below are both tied to this same receiver.
			currentChannel.EventReceiver = new Gardalor.RealTimeFrameProviding.ServerEventReceiver(Guid.NewGuid());
			if (useMotonDetection)
			{
				_analyser = ChannelAnalyser2.CreateAnalyser(chDef, null, null, null, (Gardalor.RealTimeFrameProviding.ServerEventReceiver)currentChannel.EventReceiver, false, null, new PreviewImageBuilder(Gardalor.Config.CommonConfigHolder.EmptyConfigHolder, null, new ImageResizer(), new ImageCreator()), new Gardalor.Config.MultiServerConfigReader(Gardalor.Config.CommonConfigHolder.EmptyConfigHolder), new Gardalor.ConfigAcquiring.ChannelsConfigReader(Gardalor.Config.CommonConfigHolder.EmptyConfigHolder), new ZenraRio::Gardalor.ScheduledReports.ScheduledReportEngine());
				// Test and standalone modes are set here, ahead of Start, so the analyser begins
				// in them.
				_analyser.Settings.IsTestMode = true;
				_analyser.Settings.IsStandaloneMode = true;
				ZenraRio::Gardalor.DecodingProviding.DecodingRequest decodingParameters = new ZenraRio::Gardalor.DecodingProviding.DecodingRequest(_analyser.ChannelId, Gardalor.VideoRequiredTypes.Image, 1);
				decodingParameters.Parameters.AdditionalDecodingInfo = chDef.GetAdditionalDecodingInfo();
				// The image decoding request for the analyser's channel is registered against the
				// analyser's decoding sink before a distributor is created from the same request.
				ChannelAnalyser2.RegisterDecodingRequest(decodingParameters, _analyser.DecodingSink);
				// Main video is decoded unless the channel uses an alternative stream and its
				// analysed stream type is not Main; e.g. UseAlternativeStream true with
				// AnalyseStreamType Secondary selects alternative video.
				if (!chDef.UseAlternativeStream || chDef.AnalyseStreamType == Gardalor.StreamTypes.Main)
				{
					_analyser.SyncDistributor = frameDecodingService.CreateCpuSyncDistributor(currentChannel, Gardalor.IpDevices.ChannelStreamTypes.MainVideo, decodingParameters);
				}
				else
				{
					_analyser.SyncDistributor = frameDecodingService.CreateCpuSyncDistributor(currentChannel, Gardalor.IpDevices.ChannelStreamTypes.AlternativeVideo, decodingParameters);
				}
				currentChannel.CameraService.StartStream(Gardalor.IpDevices.ChannelStreamTypes.MainSound);
				_analyser.Start();
			}
			if (chDef.IsPTZ)
			{
				// A missing command processor and camera service are created on demand, then the
				// PTZ controller is handed the channel's tours and both rotation modes.
				if (currentChannel.CommandProcessor == null)
				{
					currentChannel.CommandProcessor = new Gardalor.RealTimeFrameProviding.ServerCommandProcessor(currentChannel);
				}
				((Gardalor.RealTimeFrameProviding.ServerCommandProcessor)currentChannel.CommandProcessor).IpDeviceCommandsService.EventReceiver = currentChannel.EventReceiver;
				if (currentChannel.CameraService == null)
				{
					currentChannel.CameraService = _sdk.ConstructCameraService(chDef);
				}
				Gardalor.IpDevices.PTZ.IPtzController ptzContollerDrv = currentChannel.CameraService.GetPtzController();
				((Gardalor.RealTimeFrameProviding.ServerCommandProcessor)currentChannel.CommandProcessor).IpDeviceCommandsService.SetPtzController(ptzContollerDrv, chDef.PTZTours, chDef.MainStreamRotationMode, chDef.AltStreamRotationMode);
			}
			await InitializeInputController();
		}

		private async Task InitializeInputController()
		{
			IEnumerable<Gardalor.InputControllers.IInputController> inputControllers = await this.RequestInputControllers();
			// The first controller that differs from the current one is taken; if none does, the
			// current controller and receiver stay as they are.
			Gardalor.InputControllers.IInputController inputController = inputControllers.FirstOrDefault((Gardalor.InputControllers.IInputController controller) => controller != _inputController);
			if (inputController != null)
			{
				_inputController = inputController;
				// A receiver made for an earlier controller is disposed before one is created for
				// the new controller.
				if (_inputControllerEventsReceiver != null)
				{
					_inputControllerEventsReceiver.Dispose();
				}
				_inputControllerEventsReceiver = new Gardalor.GUI.InputControllers.InputControllerEventsReceiver(_inputController);
				// The pointer's events are a pointer (mouse) controller's.
				Gardalor.InputControllers.IPointerInputController pointer = _inputController as Gardalor.InputControllers.IPointerInputController;
				if (pointer != null)
				{
					pointer.PointerMoved += RtViewer.OnInputControllerPointerMoved;
					pointer.PointerPressed += RtViewer.OnInputControllerPointerPressed;
					pointer.PointerReleased += RtViewer.OnInputControllerPointerReleased;
					pointer.PointerWheelChanged += RtViewer.OnInputControllerPointerWheelChanged;
				}
				// Button events are forwarded to the viewer for every chosen controller, unlike
				// the pointer events above.
				_inputController.ButtonDown += RtViewer.OnInputControllerButtonPressed;
				_inputController.ButtonUp += RtViewer.OnInputControllerButtonReleased;
			}
		}
	}
}
