/*
 * Exposes a camera's PTZ settings to the connection tab and writes the PTZ-active flag straight
 * into the shared CameraFeaturesSettings. Each change rebuilds the object checked by a
 * channel-count validator, and the validator's status events come back as PtzValidationResult. The
 * constructor sets up nothing beyond storing its arguments when the device type id is Guid.Empty.
 * Otherwise it decides support from the device info provider and then loads the stored active
 * state.
 */
using System;
using System.Windows.Input;
using Gardalor.GUI;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Connection;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabConnection
{
	internal class PtzSettingsVm : BaseViewModel
	{
		public event Action SettingsChanged;
		public bool IsPtzEnabled
		{
			get { return NotifyPropertyGet(() => IsPtzEnabled); }
			set
			{
				NotifyPropertySet(() => IsPtzEnabled, value);
				UpdatePtzSettingsValidator();
			}
		}

		public ICommand EditToursCommand
		{
			get { return NotifyPropertyGet(() => EditToursCommand); }
			private set { NotifyPropertySet(() => EditToursCommand, value); }
		}

		public BasicCameraSettingsVm BasicCameraSettingsVm
		{
			get { return NotifyPropertyGet(() => BasicCameraSettingsVm); }
			private set { NotifyPropertySet(() => BasicCameraSettingsVm, value); }
		}

		/// <summary>
		/// Nullable, so group settings can hold a mixed state. Setting it updates the shared
		/// settings object, raises SettingsChanged and revalidates.
		/// </summary>
		public bool? IsPtzActive
		{
			get { return NotifyPropertyGet(() => IsPtzActive); }
			set
			{
				NotifyPropertySet(() => IsPtzActive, value);
				CameraFeaturesSettings.IsPtzActive = value;
				SettingsChanged?.Invoke();
				UpdatePtzSettingsValidator();
			}
		}

		public ValidationResult PtzValidationResult
		{
			get { return NotifyPropertyGet(() => PtzValidationResult); }
			private set { NotifyPropertySet(() => PtzValidationResult, value); }
		}

		private readonly IWindowPresenter _windowPresenter;

		private readonly ApplyingChannelsCountValidator _ptzValidator;
		public CameraFeaturesSettings CameraFeaturesSettings { get; }
		public IFrameDecodingService FrameDecodingService { get; }

		public PtzSettingsVm(
			IDeviceInfoProvider deviceInfoProvider,
			CameraFeaturesSettings cameraFeaturesSettings,
			IFrameDecodingService frameDecodingService,
			BasicCameraSettingsVm basicCameraSettingsVm,
			IWindowPresenter windowPresenter)
		{
			_windowPresenter = windowPresenter;
			CameraFeaturesSettings = cameraFeaturesSettings;
			FrameDecodingService = frameDecodingService;
			BasicCameraSettingsVm = basicCameraSettingsVm;
			if (basicCameraSettingsVm.DevTypeId == Guid.Empty)
				return;

			_ptzValidator = new ApplyingChannelsCountValidator();
			_ptzValidator.ValidationStatusChanged += PtzValidatorOnValidationStatusChanged;

			IsPtzEnabled = deviceInfoProvider.PtzIsSupported(basicCameraSettingsVm.DevTypeId);
			// For a single camera whose device lacks PTZ, the stored flag is forced to false
			// first. The next line then copies it back through the setter, which also raises
			// SettingsChanged and revalidates. Group settings keep their stored value.
			if (!IsPtzEnabled && !BasicCameraSettingsVm.IsGroupSettings)
				CameraFeaturesSettings.IsPtzActive = false;
			IsPtzActive = CameraFeaturesSettings.IsPtzActive;
			EditToursCommand = new RelayCommand(EditTours);
		}

		private void EditTours(object o)
		{
			// The tours editor works on a provider built from the same CameraFeaturesSettings this
			// view model writes to.
			var toursViewmodel = new PtzTours.PtzToursControlVm(new PtzTours.PtzToursProvider(CameraFeaturesSettings));
			var windowOptions = new WindowPresenterOptions(false, WindowBottomButtons.Ok, false);
			_windowPresenter.ShowOkCancel(toursViewmodel, windowOptions);
		}

		/// <summary>
		/// Builds a fresh validation object from the current IsPtzActive, the basic camera settings
		/// and the PTZ multi-channel check each time, then hands it to the validator.
		/// </summary>
		private void UpdatePtzSettingsValidator()
		{
			var ptzParameters = new PtzIsActiveMultiChannelValidator(CameraFeaturesSettings);
			var ptzSettings = new EnabledFeatureSettings(IsPtzActive, BasicCameraSettingsVm, ptzParameters);
			_ptzValidator.UpdateValidationObject(ptzSettings);
		}

		/// <summary>
		/// The validator reports its result here, and it is exposed for binding as
		/// PtzValidationResult.
		/// </summary>
		private void PtzValidatorOnValidationStatusChanged(ValidationResult validationResult)
		{
			PtzValidationResult = validationResult;
		}

	}
}
