/*
 * Code-behind for the sound settings view. It follows whichever SoundSettingsVm becomes its
 * DataContext and, when that view model signals a test of sound transmission, starts or stops an
 * output sound transmitter behind a progress wait dialog. It also builds a context menu of capture
 * devices, and picking one stores it as the preferred capture device.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Sound;
using Gardalor.RealTimeFrameProviding;
using GUISDK.Themes;
using Localization.Strings.Configurator;

namespace Configurator.TabCameras.TabConnection
{
	public partial class SoundSettings
	{
		/// <summary>
		/// Kept between calls so that a later deactivation can stop the transmitter started by an
		/// earlier activation.
		/// </summary>
		private OutputSoundTransmitter _outputSoundTransmitter;
		private SoundSettingsVm _soundSettingsVm;

		public SoundSettings()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		/// <summary>
		/// Unsubscribes from the previous view model before subscribing to the new one, so only one
		/// view model drives the test. A DataContext that is not a SoundSettingsVm leaves the
		/// current subscription in place.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is SoundSettingsVm newSoundSettingsVm)
			{
				if (_soundSettingsVm != null)
					_soundSettingsVm.TestTransmitSoundActivated -= SoundSettingsVmOnTestTransmitSoundActivated;
				_soundSettingsVm = newSoundSettingsVm;
				_soundSettingsVm.TestTransmitSoundActivated += SoundSettingsVmOnTestTransmitSoundActivated;
			}
		}

		private void SoundSettingsVmOnTestTransmitSoundActivated(bool isActive)
		{
			if (_soundSettingsVm == null)
				return;
			// The transmitter setup runs inside the wait dialog. Any exception that reaches the
			// view model's event call there makes it switch the test back off.
			using (var waitDialog = new WaitDialog(
				GUIcommon.FindActiveWindow(),
				Localization.Strings.Configurator.ChannelSettingsEditor.SoundCodecDetecting,
				host => InitOutputSoundTransmitter(isActive),
				false,
				WaitDialogStyle.Progress,
				500))
			{
				waitDialog.Run();
			}
		}

		/// <summary>
		/// Returns null only because the wait dialog expects a delegate that produces an object.
		/// Throws when the view model's feature settings are not a CameraFeaturesSettings.
		/// </summary>
		private object InitOutputSoundTransmitter(bool isActive)
		{
			if (!(_soundSettingsVm.CameraFeatureSettings is CameraFeaturesSettings cameraFeaturePtzSoundSettings))
				throw new GardalorException("expected cameraFeatureSettings");
			if (isActive)
			{
				// Each activation creates a new transmitter bound to the secondary channel's id,
				// then reinitializes it with that channel and starts sending.
				_outputSoundTransmitter = OutputSoundTransmitter.CreateOutputSoundTransmitter(
					cameraFeaturePtzSoundSettings.SecChannel.Id,
					_soundSettingsVm.FrameDecodingService,
					_soundSettingsVm.ServerForChannelResolver,
					_soundSettingsVm.RtChannelsProvider);
				_outputSoundTransmitter.Reintialize(cameraFeaturePtzSoundSettings.SecChannel, null, false, false);
				_outputSoundTransmitter.StartTransmitSound();
			}
			else
			{
				// Deactivation before any activation does nothing, because no transmitter exists
				// yet.
				_outputSoundTransmitter?.StopTransmitSound();
			}
			return null;
		}

		private void OpenTransmitSoundMenu(object sender, RoutedEventArgs routedEventArgs)
		{
			var parentControl = sender as Button;
			// Reading this property also switches the view model's test transmission off.
			List<DeviceDescription> soundDevices = _soundSettingsVm.SoundDeviceDescriptions;

			var menu = new ContextMenu()
			{
				Style = StyleDictionary.LightContextMenuStyle
			};

			foreach (var device in soundDevices)
			{
				var menuItem = new MenuItem
				{
					IsCheckable = true,
					IsChecked = device.DriverGuid == GUIcommon.SoundCaptureDevicePreferredId,
					Header = device.Description,
					Tag = device.DriverGuid,
					FontSize = StyleDictionary.Configurator14FontSize
				};
				menuItem.Click += (snd, args) =>
				{
					GUIcommon.SoundCaptureDevicePreferredId = (Guid)((MenuItem) snd).Tag;
				};
				menu.Items.Add(menuItem);
			}

			menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
			// Places the menu at the button's bottom-left corner, measured relative to this
			// control. Nothing is returned when the sender is not a Button.
			menu.CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
			{
				if (parentControl == null)
					return null;
				var point = parentControl.TransformToAncestor(this).Transform(new Point(0, parentControl.ActualHeight));
				var placement = new System.Windows.Controls.Primitives.CustomPopupPlacement(point, System.Windows.Controls.Primitives.PopupPrimaryAxis.None);
				return new[] {placement};
			};
			menu.PlacementTarget = this;
			menu.IsOpen = true;
		}
	}
}
