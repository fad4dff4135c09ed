/*
 * Exposes a camera's washer support and opens a dialog to adjust the washer parameters kept in the
 * shared CameraFeaturesSettings. The constructor does nothing beyond storing its arguments when
 * the device type id is Guid.Empty, so neither the enabled flag nor the command is set then. For a
 * supported device without parameters, it creates default parameters first so the dialog always
 * has an object to edit.
 */
using System;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Localization.Strings.Configurator;

namespace Configurator.TabCameras.TabConnection
{
	internal class WasherSettingsVm : BaseViewModel
	{
		private readonly CameraFeaturesSettings _channelConnectionSettings;
		private readonly IWindowPresenter _windowPresenter;

		/// <summary>
		/// Read directly from the settings object on every access, so it always reflects what is
		/// stored there.
		/// </summary>
		public WasherParameters WasherParameters
		{
			get { return _channelConnectionSettings.WasherParameters; }
		}

		public ICommand ChangeWasherSettingsCommand
		{
			get { return NotifyPropertyGet(() => ChangeWasherSettingsCommand); }
			set { NotifyPropertySet(() => ChangeWasherSettingsCommand, value); }
		}

		public bool IsWasherEnabled
		{
			get { return NotifyPropertyGet(() => IsWasherEnabled); }
			set { NotifyPropertySet(() => IsWasherEnabled, value); }
		}

		public WasherSettingsVm(
			IDeviceInfoProvider deviceInfoProvider,
			CameraFeaturesSettings channelConnectionSettings,
			IWindowPresenter windowPresenter,
			BasicCameraSettingsVm basicCameraSettingsVm)
		{
			_channelConnectionSettings = channelConnectionSettings;
			_windowPresenter = windowPresenter;
			if (basicCameraSettingsVm.DevTypeId == Guid.Empty)
				return;
			if (deviceInfoProvider.WasherIsSupported(basicCameraSettingsVm.DevTypeId))
			{
				// Default parameters are created only for supported devices. Unsupported ones keep
				// whatever value is stored, possibly null.
				if (_channelConnectionSettings.WasherParameters == null)
					_channelConnectionSettings.WasherParameters = new BewardWasherParameters();
				IsWasherEnabled = true;
			}
			else
				IsWasherEnabled = false;
			ChangeWasherSettingsCommand = new RelayCommand(ChangeWasherSettings);
		}

		/// <summary>
		/// Passes the current WasherParameters object to the editing view model. The dialog is
		/// shown without bottom buttons.
		/// </summary>
		private void ChangeWasherSettings(object obj)
		{
			var washerParamsVm = new WasherParamsVm(Localization.Strings.Configurator.ChannelSettingsEditor.WasherAdjust, WasherParameters);
			var windowOptions = new WindowPresenterOptions(false, WindowBottomButtons.None, false);
			_windowPresenter.ShowOkCancel(washerParamsVm, windowOptions);
		}
	}
}
