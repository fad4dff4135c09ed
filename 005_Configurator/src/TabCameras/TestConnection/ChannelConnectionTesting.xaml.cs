/*
 * Runs a live connection test for one camera channel and shows its video previews and diagnostic
 * results. When the data context becomes a ChannelConnectionTestingVm, the control subscribes to
 * that view model's start, stop and extended-testing events and builds a new DeviceDiagnoster,
 * whose statistic and status view models feed two child views. TestingStarted runs StartPreview:
 * it builds the main RtViewer, adds an alternative viewer when that stream is active, configures
 * sound, opens the motion-detection and IO streams, sends camera service events to the diagnoster
 * and starts it. TestingStopped runs ClearPreview, which hides any full-screen view, stops the
 * diagnoster and disposes the viewers. The full-screen controllers exist only after
 * FullScreenContainer is given a ContentControl, and the full-screen buttons depend on them.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor;
using Gardalor.GUI;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Events;
using Configurator.Diagnostic;
using Configurator.TabCameras.TestConnection;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Themes;
using Localization;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras.TabConnection;

namespace Configurator.TabCameras.TestConnection
{
	/// <summary>
	/// Interaction logic for ChannelConnectionTesting.xaml
	/// </summary>
	public partial class ChannelConnectionTesting
	{
		/// <summary>
		/// Each time a new ContentControl is assigned to this property, its callback builds a fresh
		/// pair of full-screen controllers.
		/// </summary>
		public static readonly DependencyProperty FullScreenContainerProperty =
		  DependencyProperty.Register(
			"FullScreenContainer",
			typeof(ContentControl),
			typeof(ChannelConnectionTesting),
			new PropertyMetadata(null, PropertyChangedCallback));

		private ChannelConnectionTestingVm _channelConnectionTestingVm;
		/// <summary>
		/// Built only in StartAltPreview. StartPreview calls that before StartSoundPreview, so the
		/// alternative sound branch, which also requires the alternative stream to be active, finds
		/// this field set.
		/// </summary>
		private AltConfiguratorRtViewerInitParams _altConfiguratorRtViewerInitParams;
		private MainConfiguratorRtViewerInitParams _mainConfiguratorRtViewerInitParams;
		private IWindowPresenter _windowPresenter;
		private DeviceDiagnoster _deviceDiagnoster;
		private RtViewer _channelMainPreview;
		private RtViewer _channelAltPreview;
		private FullScreenController _mainPreviewFullScreenController;
		private FullScreenController _altPreviewFullScreenController;
		/// <summary>
		/// Resolved once, when the control is constructed, from the executable directory and the
		/// language current at that moment, giving Languages\&lt;language
		/// name&gt;\CamConnectionHelp.rtf. A later language switch does not change it.
		/// </summary>
		private readonly string _cameraConnectionHelpPath = 
			Path.Combine(ConfiguratorVersions.GetCurrentExeDir(), 
				String.Format("Languages\\{0}\\CamConnectionHelp.rtf", LocalizationManager.Instance.CurrentLanguage.Name));

		#region Dependency properties region

		/// <summary>
		/// Ignores any other owner type and any null or non-ContentControl value. Otherwise both
		/// controllers share one container, and each reports its closing to the handler that
		/// restores its own viewer's size.
		/// </summary>
		private static void PropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var viewer = obj as ChannelConnectionTesting;
			if (viewer == null)
			{
				return;
			}
			var fullScreenContainer = args.NewValue as ContentControl;
			if (fullScreenContainer == null)
			{
				return;
			}
			viewer._mainPreviewFullScreenController = new FullScreenController(fullScreenContainer, false);
			viewer._mainPreviewFullScreenController.FullScreenClosed += viewer.MainPreviewFullScreenControllerOnFullScreenClosed;
			viewer._altPreviewFullScreenController = new FullScreenController(fullScreenContainer, false);
			viewer._altPreviewFullScreenController.FullScreenClosed += viewer.AltPreviewFullScreenControllerOnFullScreenClosed;
		}

		public ContentControl FullScreenContainer
		{
			get
			{
				return (ContentControl)GetValue(FullScreenContainerProperty);
			}
			set
			{
				SetValue(FullScreenContainerProperty, value);
			}
		}

		#endregion

		/// <summary>
		/// Stays null until the first StartPreview builds the main viewer.
		/// </summary>
		public RtViewer ChannelMainPreview
		{
			get
			{
				return _channelMainPreview;
			}
		}

		public ChannelConnectionTesting()
		{
			InitializeComponent();
			// All wiring to the view model is deferred until a DataContext arrives.
			DataContextChanged += OnDataContextChanged;
		}

		/// <summary>
		/// Tears down a running test. Each step is null-guarded, so it can also run before
		/// StartPreview has created any viewer or full-screen controller.
		/// </summary>
		private void ClearPreview()
		{
			if (_mainPreviewFullScreenController != null)
			{
				_mainPreviewFullScreenController.Hide();
			}
			if (_altPreviewFullScreenController != null)
			{
				_altPreviewFullScreenController.Hide();
			}

			if (_deviceDiagnoster != null)
			{
				_deviceDiagnoster.Stop();
			}

			// Clears the per-viewer flag that records whether any frame has been decoded.
			if ((_channelMainPreview != null) && (_channelMainPreview.VideoFrameViewer != null) && (_channelMainPreview.VideoFrameViewer.ViewerStatisticHolder != null))
			{
				_channelMainPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame = false;
			}

			if ((_channelAltPreview != null) && (_channelAltPreview.VideoFrameViewer != null) && (_channelAltPreview.VideoFrameViewer.ViewerStatisticHolder != null))
			{
				_channelAltPreview.VideoFrameViewer.ViewerStatisticHolder.IsDecodedAnyFrame = false;
			}

			// The MD and IO streams are stopped only when the current channel definition reports
			// that feature as enabled. The null-conditional checks treat a missing channel or
			// definition as disabled.
			if (_channelMainPreview != null)
			{
				var chDef = _channelMainPreview.CurChannel?.ChDef;

				if (chDef?.IsCamMDEnabled == true)
				{
					_channelMainPreview.CurChannel.StopReceivingFrames(ChannelStreamTypes.MotionDetection);
				}

				if (chDef?.IsIOProcessingOn == true)
				{
					_channelMainPreview.CurChannel.StopReceivingFrames(ChannelStreamTypes.IO);
				}
			}

			_channelMainPreview?.Dispose();
			_channelAltPreview?.Dispose();
		}

		/// <summary>
		/// Empties and hides both preview borders first, so viewers from an earlier context are not
		/// left on screen.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			BorderChannelAltPreview.Child = null;
			BorderChannelAltPreview.Visibility = Visibility.Hidden;
			AltPreviewInFullScreen.Visibility = Visibility.Hidden;

			BorderChannelMainPreview.Child = null;
			BorderChannelMainPreview.Visibility = Visibility.Hidden;
			MainPreviewInFullScreen.Visibility = Visibility.Hidden;

			// Detaches the previous view model, so its events no longer drive this control.
			if (_channelConnectionTestingVm != null)
			{
				_channelConnectionTestingVm.TestingStopped -= ClearPreview;
				_channelConnectionTestingVm.TestingStarted -= StartPreview;
				_channelConnectionTestingVm.ExtendedTestingValueChanged -= OnExtendedTestingValueChanged;
			}
			// A DataContext that is not a ChannelConnectionTestingVm throws InvalidCastException
			// here. A null one returns below, with no view model attached.
			_channelConnectionTestingVm = (ChannelConnectionTestingVm)args.NewValue;

			if (_channelConnectionTestingVm == null)
			{
				return;
			}

			_windowPresenter = _channelConnectionTestingVm.WindowPresenter;
			_channelConnectionTestingVm.TestingStopped += ClearPreview;
			_channelConnectionTestingVm.TestingStarted += StartPreview;
			_channelConnectionTestingVm.ExtendedTestingValueChanged += OnExtendedTestingValueChanged;

			// Any earlier diagnoster is unhooked and disposed before a new one is built for the
			// current view model.
			if (_deviceDiagnoster != null)
			{
				_deviceDiagnoster.DeviceTestingResultChanged -= _channelConnectionTestingVm.ChangeTestResult;
				_deviceDiagnoster.OpenTestingResults -= OpenTestingResults;
				_deviceDiagnoster.Dispose();
			}
			_deviceDiagnoster = new DeviceDiagnoster(
				_channelConnectionTestingVm, 
				_channelConnectionTestingVm.PortAvailabilityCheckerFactory, 
				_channelConnectionTestingVm.PortsDescriptionsProvider,
				_channelConnectionTestingVm.ChannelConnectionSettings as ChannelConnectionSettings);
			_deviceDiagnoster.OpenTestingResults += OpenTestingResults;
			_deviceDiagnoster.DeviceTestingResultChanged += _channelConnectionTestingVm.ChangeTestResult;
			// The child views bind to the diagnoster's own view models, so they are pointed at the
			// new instance every time.
			StatisticView.DataContext = _deviceDiagnoster.StatisticViewModel;
			ConnectionStatusView.DataContext = _deviceDiagnoster.ConnectionStatusViewModel;
		}

		/// <summary>
		/// Extended testing switches pinging on or off in the connection statistics.
		/// </summary>
		private void OnExtendedTestingValueChanged(bool isExtendedTesting)
		{
			if (_deviceDiagnoster?.StatisticViewModel != null)
			{
				_deviceDiagnoster.StatisticViewModel.UsePing = isExtendedTesting;
			}
		}

		/// <summary>
		/// The volume goes to the main viewer only while sound is enabled, but the icon always
		/// follows the slider. For example, 0.005 gives SoundOff, 20 gives one third, 50 gives two
		/// thirds and 80 gives full. A value of -1 matches no branch and leaves the icon as it was.
		/// </summary>
		private void SoundSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (_channelConnectionTestingVm?.IsSoundEnabled == true)
			{
				_channelMainPreview?.VolumeSliderOnValueChanged(e.NewValue);
			}

			if (Math.Abs(e.NewValue) < 0.01)
			{
				SoundImg.Data = PathIconDictionary.GetTemplateByName("SoundOff19Px");
			}
			else if (e.NewValue > 0 && e.NewValue <= 33)
			{
				SoundImg.Data = PathIconDictionary.GetTemplateByName("SoundOneThirds19Px");
			}
			else if (e.NewValue > 33 && e.NewValue <= 66)
			{
				SoundImg.Data = PathIconDictionary.GetTemplateByName("SoundTwoThirds19Px");
			}
			else if (e.NewValue > 66)
			{
				SoundImg.Data = PathIconDictionary.GetTemplateByName("SoundFull19Px");
			}
		}

		/// <summary>
		/// Adapts the diagnoster's argument-free event to the button handler.
		/// </summary>
		private void OpenTestingResults()
		{
			OpenTestLog(null, null);
		}

		/// <summary>
		/// Shows the diagnoster's log in a dialog with only an OK button. Nothing is shown while no
		/// window presenter is set.
		/// </summary>
		private void OpenTestLog(object sender, RoutedEventArgs routedEventArgs)
		{
			var windowPresenterOptions = new WindowPresenterOptions(false, WindowBottomButtons.Ok, false);
			_windowPresenter?.ShowOkCancel(_deviceDiagnoster.LogViewModel, windowPresenterOptions);
		}

		/// <summary>
		/// Returns silently when there is no presenter or the help file is missing.
		/// FileShare.ReadWrite lets the file be opened even while another handle has it open for
		/// writing. The stream is closed once ShowOkCancel returns, and any exception is logged
		/// rather than rethrown.
		/// </summary>
		private void OpenCamHelp(object sender, RoutedEventArgs routedEventArgs)
		{
			if (_windowPresenter == null)
			{
				return;
			}

			if (!File.Exists(_cameraConnectionHelpPath))
			{
				return;
			}

			try
			{
				using (Stream stream = new FileStream(_cameraConnectionHelpPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					var helpViewModel = new HelpViewModel(stream);
					var windowPresenterOptions = new WindowPresenterOptions(false, WindowBottomButtons.Ok, false);
					_windowPresenter.ShowOkCancel(helpViewModel, windowPresenterOptions);
				}
			}
			catch (Exception e)
			{
				e.LogException();
			}
		}

		/// <summary>
		/// Needs the concrete ChannelConnectionSettings type and throws GardalorException for any
		/// other implementation. The alternative viewer is built before sound is configured,
		/// because the sound may be routed to it.
		/// </summary>
		private void StartPreview()
		{
			var channelConnectionSettings = _channelConnectionTestingVm.ChannelConnectionSettings as ChannelConnectionSettings;

			if (channelConnectionSettings == null)
			{
				throw new GardalorException("expected ChannelConnectionSettings");
			}

			var channelGeneralSettings = _channelConnectionTestingVm.ChannelConnectionSettings.ChannelGeneralSettings;
			var channelsConfigReader = _channelConnectionTestingVm.ChannelsConfigReader;
			_mainConfiguratorRtViewerInitParams = new MainConfiguratorRtViewerInitParams(channelsConfigReader, channelConnectionSettings.MainStreamRotationMode);
			// Fixed preview size. The alternative viewer copies the main border's size instead.
			_channelMainPreview = new RtViewer { Height = 130, Width = 230 };

			_channelMainPreview.Initialize(_mainConfiguratorRtViewerInitParams);
			BorderChannelMainPreview.Child = _channelMainPreview;
			BorderChannelMainPreview.Visibility = Visibility.Visible;
			MainPreviewInFullScreen.Visibility = Visibility.Visible;

			if (channelGeneralSettings.IsAlternativeStreamActive)
			{
				StartAltPreview();
			}

			if (channelConnectionSettings.GetCameraFeaturesSettings().IsSoundActive == true)
			{
				StartSoundPreview(channelConnectionSettings);
			}

			// CurChannel is read only after GoToChannel has been called.
			_channelMainPreview.GoToChannel(channelGeneralSettings.Id);

			if (channelGeneralSettings.IsAlternativeStreamActive)
			{
				_channelAltPreview.GoToChannel(channelGeneralSettings.Id);
			}

			_channelMainPreview.CurChannel.CommandProcessor = new ServerCommandProcessor(_channelMainPreview.CurChannel);

			if (channelConnectionSettings.SecChannel.IsCamMDEnabled)
			{
				_channelMainPreview.CurChannel.StartReceivingFrames(ChannelStreamTypes.MotionDetection);
			}

			if (channelConnectionSettings.GetCameraFeaturesSettings().IsIoProcessingActive == true)
			{
				_channelMainPreview.CurChannel.StartReceivingFrames(ChannelStreamTypes.IO);
			}

			// Earlier results are cleared before events are hooked and diagnosis starts, so runs
			// do not mix.
			_deviceDiagnoster.Clear();

			var cameraServiceProvider = _channelMainPreview.CurChannel.CameraService;
			if (cameraServiceProvider != null)
			{
				// Removing before adding keeps exactly one subscription when StartPreview runs
				// again against the same camera service.
				cameraServiceProvider.NewEvent -= CameraServiceProviderOnNewEvent;
				cameraServiceProvider.NewEvent += CameraServiceProviderOnNewEvent;
			}

			_deviceDiagnoster.Start();
		}

		/// <summary>
		/// Chooses which stream carries sound. The main stream is preferred when its format passes
		/// MainSoundIsSupported. The alternative stream is chosen only when it is active and its
		/// format passes the same check.
		/// </summary>
		private void StartSoundPreview(IChannelConnectionSettings channelConnectionSettings)
		{
			var deviceInfoProvider = _channelConnectionTestingVm.DeviceInfoProvider;
			var channelGeneralSettings = _channelConnectionTestingVm.ChannelConnectionSettings.ChannelGeneralSettings;

			// Reset first, so when neither stream qualifies the type stays None and no viewer is
			// re-initialized.
			_channelConnectionTestingVm.SoundStreamType = ChannelStreamTypes.None;

			SubStreamParameters streamParameters = null;

			if (deviceInfoProvider.MainSoundIsSupported(channelConnectionSettings.ChannelGeneralSettings.DevTypeId, channelConnectionSettings.MainStreamSettings.StreamFormat))
			{
				streamParameters = channelConnectionSettings.MainStreamSettings;
				_channelConnectionTestingVm.SoundStreamType = ChannelStreamTypes.Main;
			}
			else if (channelGeneralSettings.IsAlternativeStreamActive && deviceInfoProvider.MainSoundIsSupported(channelConnectionSettings.ChannelGeneralSettings.DevTypeId, channelConnectionSettings.AlternativeStreamSettings.StreamFormat))
			{
				streamParameters = channelConnectionSettings.AlternativeStreamSettings;
				_channelConnectionTestingVm.SoundStreamType = ChannelStreamTypes.Alternative;
			}

			// The chosen viewer is re-initialized with its sound flag set. It then receives a
			// minimal state carrying only the sound player config: the enabled flag and the saved
			// volume.
			if (streamParameters != null && _channelConnectionTestingVm.SoundStreamType == ChannelStreamTypes.Main)
			{
				_mainConfiguratorRtViewerInitParams.SetHasMainSoundStream(true);
				_channelMainPreview.Initialize(_mainConfiguratorRtViewerInitParams);
				var soundPlayerConfig = new SoundPlayerConfig()
				{
					IsEnabled = channelConnectionSettings.CameraFeaturesSettings.IsSoundActive == true,
					Volume = channelConnectionSettings.CameraFeaturesSettings.SoundVolume
				};

				var guiChannelConfig = new GUIChannelConfig { SoundPlayer = soundPlayerConfig };

				var gridCellConfig = new GridCellConfig { ChannelConfig = guiChannelConfig };

				_channelMainPreview.ApplyState(new VideoViewerState { Config = gridCellConfig });
			}
			else if (streamParameters != null && _channelConnectionTestingVm.SoundStreamType == ChannelStreamTypes.Alternative)
			{
				_altConfiguratorRtViewerInitParams.SetHasAltSoundStream(true);
				_channelAltPreview.Initialize(_altConfiguratorRtViewerInitParams);
				var soundPlayerConfig = new SoundPlayerConfig
				{
					IsEnabled = channelConnectionSettings.CameraFeaturesSettings.IsSoundActive == true,
					Volume = channelConnectionSettings.CameraFeaturesSettings.SoundVolume
				};

				var guiChannelConfig = new GUIChannelConfig { SoundPlayer = soundPlayerConfig };

				var gridCellConfig = new GridCellConfig { ChannelConfig = guiChannelConfig };

				_channelAltPreview.ApplyState(new VideoViewerState { Config = gridCellConfig });
			}

			// Set whatever the sound outcome, always from the main stream's device type and
			// format.
			_channelConnectionTestingVm.MainConType = deviceInfoProvider.GetMainConnectionTypeDescription(channelConnectionSettings.ChannelGeneralSettings.DevTypeId, channelConnectionSettings.MainStreamSettings.StreamFormat);
		}

		/// <summary>
		/// A RawEvent is used as it is. Otherwise the event is cast to IpDeviceEvent and converted,
		/// and only a non-null result reaches the diagnoster.
		/// </summary>
		private void CameraServiceProviderOnNewEvent(object sender, NewEventEventArgs newEventEventArgs)
		{
	        var deviceEvent = newEventEventArgs.Event as RawEvent ?? (newEventEventArgs.Event as IpDeviceEvent).Convert();

            if (deviceEvent != null)
            {
                _deviceDiagnoster.ProcessEvent(deviceEvent);
            }
            // An unauthorized-device event ends the preview. The teardown goes through
            // Invoking.InvokeIfRequired because ClearPreview works on WPF controls and this
            // handler is raised by the camera service.
            if (deviceEvent is DeviceUnauthorizedErrorEvent)
			{
				Invoking.InvokeIfRequired(ClearPreview);
			}
		}

		private void StartAltPreview()
		{
			var channelConnectionSettings = _channelConnectionTestingVm.ChannelConnectionSettings;
			var channelsConfigReader = _channelConnectionTestingVm.ChannelsConfigReader;
			_altConfiguratorRtViewerInitParams = new AltConfiguratorRtViewerInitParams(channelsConfigReader, channelConnectionSettings.AltStreamRotationMode);
			// Sized from the main border, so both previews match.
			_channelAltPreview = new RtViewer { Height = BorderChannelMainPreview.Height, Width = BorderChannelMainPreview.Width };

			_channelAltPreview.Initialize(_altConfiguratorRtViewerInitParams);
			BorderChannelAltPreview.Child = _channelAltPreview;
			AltPreviewInFullScreen.Visibility = Visibility.Visible;
			BorderChannelAltPreview.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// NaN width and height mean Auto in WPF. Together with Stretch, they let the viewer fill
		/// the full-screen container. This needs FullScreenContainer to have been set, since the
		/// controller is created there.
		/// </summary>
		private void OpenMainPreviewInFullScreen(object sender, RoutedEventArgs e)
		{
			_channelMainPreview.HorizontalAlignment = HorizontalAlignment.Stretch;
			_channelMainPreview.VerticalAlignment = VerticalAlignment.Stretch;
			_channelMainPreview.Width = double.NaN;
			_channelMainPreview.Height = double.NaN;
			_mainPreviewFullScreenController.Present(_channelMainPreview, true, false, true);
		}

		private void OpenAltPreviewInFullScreen(object sender, RoutedEventArgs e)
		{
			_channelAltPreview.HorizontalAlignment = HorizontalAlignment.Stretch;
			_channelAltPreview.VerticalAlignment = VerticalAlignment.Stretch;
			_channelAltPreview.Width = double.NaN;
			_channelAltPreview.Height = double.NaN;
			_altPreviewFullScreenController.Present(_channelAltPreview, true, false, true);
		}

		/// <summary>
		/// Returns the viewer to its border's dimensions with no margin after it leaves full
		/// screen.
		/// </summary>
		private void MainPreviewFullScreenControllerOnFullScreenClosed()
		{
			_channelMainPreview.Width = BorderChannelMainPreview.Width;
			_channelMainPreview.Height = BorderChannelMainPreview.Height;
			_channelMainPreview.Margin = new Thickness(0);
		}

		private void AltPreviewFullScreenControllerOnFullScreenClosed()
		{
			// Same restoration for the alternative viewer, using its own border's size.
			_channelAltPreview.Width = BorderChannelAltPreview.Width;
			_channelAltPreview.Height = BorderChannelAltPreview.Height;
			_channelAltPreview.Margin = new Thickness(0);
		}
	}
}
