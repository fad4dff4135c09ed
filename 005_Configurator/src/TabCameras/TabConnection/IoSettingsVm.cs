/*
 * Drives the IO section for one camera. It decides from the device type whether IO is supported
 * and keeps the IO-active flag in the shared CameraFeaturesSettings. It feeds that flag to an IO
 * validator whose result is exposed for binding, and it opens an IO test window through the window
 * presenter. Changing the active flag also raises TestableSettingsChanged. A doorphone camera gets
 * IO forced on and blocked, and an empty device type id leaves the view model almost unconfigured.
 */
using System;
using System.Windows.Input;
using Localization;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.GUI;
using GUISDK;
using Configurator.SettingsValidator.Connection;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
    class IoSettingsVm : BaseViewModel
    {
        readonly IWindowPresenter _windowPresenter;

        /// <summary>
        /// Raised after each IsIoActive change, once the value is already stored in
        /// CameraFeatureSettings.
        /// </summary>
        public event Action TestableSettingsChanged;

        /// <summary>
        /// Left null when the constructor returns early for an empty device type id.
        /// </summary>
        readonly IoSettingsValidator _ioValidator;

        public ICommand EditIoSettingsCommand
        {
            get { return NotifyPropertyGet(() => EditIoSettingsCommand); }
            private set { NotifyPropertySet(() => EditIoSettingsCommand, value); }
        }

        public bool IsIoEnabled
        {
            get { return NotifyPropertyGet(() => IsIoEnabled); }
            set
            {
                NotifyPropertySet(() => IsIoEnabled, value);
                UpdateIoSettingsValidator();
            }
        }

        public bool IsIoBlocked
        { 
            get { return NotifyPropertyGet(() => IsIoBlocked); }
            set { NotifyPropertySet(() => IsIoBlocked, value); }
        }

        public BasicCameraSettingsVm BasicCameraSettingsVm
        {
            get { return NotifyPropertyGet(() => BasicCameraSettingsVm); }
            private set { NotifyPropertySet(() => BasicCameraSettingsVm, value); }
        }
        public IRtChannelsProvider RtChannelsProvider { get; }

        public CameraFeaturesSettings CameraFeatureSettings { get; }

        public bool? IsIoActive
        {
            get { return NotifyPropertyGet(() => IsIoActive); }
            set
            {
                NotifyPropertySet(() => IsIoActive, value);
                // Written into the feature settings passed to the constructor, the same instance
                // the IO test window receives.
                CameraFeatureSettings.IsIoProcessingActive = value;

                TestableSettingsChanged?.Invoke();

                UpdateIoSettingsValidator();
            }
        }


        public ValidationResult IoValidationResult
        {
            get { return NotifyPropertyGet(() => IoValidationResult); }
            private set { NotifyPropertySet(() => IoValidationResult, value); }
        }


        public IoSettingsVm(IDeviceInfoProvider deviceInfoProvider,
            CameraFeaturesSettings cameraFeaturesSettings,
            IRtChannelsProvider rtChannelsProvider,
            IWindowPresenter windowPresenter,
            ChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            CameraFeatureSettings = cameraFeaturesSettings;
            BasicCameraSettingsVm = basicCameraSettingsVm;
            _windowPresenter = windowPresenter;
            RtChannelsProvider = rtChannelsProvider;

            // With no device type nothing can be looked up, so the validator, flags and edit
            // command stay unset.
            if (basicCameraSettingsVm.DevTypeId == Guid.Empty)
                return;

            // Created before IsIoEnabled and IsIoActive are assigned, because both setters pass
            // the value on to this validator.
            _ioValidator = new IoSettingsValidator(channelConnectionSettings, BasicCameraSettingsVm);
            _ioValidator.ValidationStatusChanged += IoValidatorOnValidationStatusChanged;
            

            IsIoEnabled = deviceInfoProvider.IoIsSupported(basicCameraSettingsVm.DevTypeId);
            if (IsIoEnabled)
            {
                // The saved active flag is loaded only for device types that support IO.
                IsIoActive = CameraFeatureSettings.IsIoProcessingActive;
            }
            // Applies whether or not IO is supported; a null IsDoorphone counts as false.
            if (basicCameraSettingsVm.IsDoorphone == true)
            {
                IsIoActive = true;
                IsIoBlocked = true;
            }
            else
            {
                IsIoBlocked = false;
            }

            EditIoSettingsCommand = new RelayCommand(EditIoSettings);
        }

        private void EditIoSettings(object o)
        {
            // The test view model receives the same CameraFeatureSettings instance, real-time
            // channel provider and basic settings as this view model.
            var ioTestVm = new IoTestVm(Strings.Configurator.ChannelSettingsEditor.IOTestingTitle,
                    CameraFeatureSettings, RtChannelsProvider,  BasicCameraSettingsVm);

            var options = new WindowPresenterOptions(false, WindowBottomButtons.Default, false);
            _windowPresenter.ShowOkCancel(ioTestVm, options);   
        }
        
        private void UpdateIoSettingsValidator()
        {
            // Passes the nullable active flag itself as the object to validate.
            _ioValidator.UpdateValidationObject(IsIoActive);
        }

        private void IoValidatorOnValidationStatusChanged(ValidationResult validationResult)
        {
            IoValidationResult = validationResult;
        }
    }
}
