/*
 * Tracks validation of a channel's address, login and password against the
 * ChannelConnectionSettings passed in at construction. Each Update method reads the current field
 * from that shared settings object and hands it to its validator. The validator's status event
 * writes the matching result property and raises ValidationResultChanged. The login and password
 * validators also receive the settings and BasicCameraSettingsVm, so their checks can depend on
 * more than the string itself. Dispose unhooks the validators and drops every listener of
 * ValidationResultChanged.
 */
using System;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Connection;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;
using PasswordValidator = Configurator.SettingsValidator.Connection.PasswordValidator;
using Strings = Localization.Strings;

namespace Configurator.TabCameras.TabConnection
{
    class MainChannelSettingsValidationVm : BaseViewModel, IDisposable
    {
        private readonly StringValidator _ipValidator;
        private readonly LoginValidator _loginValidator;
        private readonly PasswordValidator _passwordValidator;
        /// <summary>
        /// This is held by reference, so each Update method sees edits made to the same settings
        /// object after construction.
        /// </summary>
        private readonly ChannelConnectionSettings _channelConnectionSettings;

        public event Action ValidationResultChanged;

        /// <summary>
        /// No validation runs in the constructor. The result properties stay unset until an Update
        /// method is called and the validator reports back.
        /// </summary>
        public MainChannelSettingsValidationVm(ChannelConnectionSettings channelConnectionSettings,
            BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelConnectionSettings = channelConnectionSettings;

            _ipValidator = new StringValidator(Strings.Configurator.ChannelSettingsEditor.DeviceAddressNotSpecified);
            _ipValidator.ValidationStatusChanged += OnIpValidationStatusChanged;

            _loginValidator = new LoginValidator(channelConnectionSettings, basicCameraSettingsVm);
            _loginValidator.ValidationStatusChanged += OnLoginValidationStatusChanged;

            _passwordValidator = new PasswordValidator(channelConnectionSettings, basicCameraSettingsVm);
            _passwordValidator.ValidationStatusChanged += OnPasswordValidationStatusChanged;
        }

        public ValidationResult IpValidationResult
        {
            get => NotifyPropertyGet(() => IpValidationResult);
            set => NotifyPropertySet(() => IpValidationResult, value);
        }

        public ValidationResult LoginValidationResult
        {
            get => NotifyPropertyGet(() => LoginValidationResult);
            set => NotifyPropertySet(() => LoginValidationResult, value);
        }

        public ValidationResult PasswordValidationResult
        {
            get => NotifyPropertyGet(() => PasswordValidationResult);
            set => NotifyPropertySet(() => PasswordValidationResult, value);
        }

        public void Dispose()
        {
            _ipValidator.ValidationStatusChanged -= OnIpValidationStatusChanged;
            _loginValidator.ValidationStatusChanged -= OnLoginValidationStatusChanged;
            _passwordValidator.ValidationStatusChanged -= OnPasswordValidationStatusChanged;

            // Setting the event to null releases all subscribers at once, so owners do not have to
            // unhook themselves.
            ValidationResultChanged = null;
        }

        /// <summary>
        /// Call this after the settings' Ip changes. The value is read at call time rather than
        /// cached.
        /// </summary>
        public void UpdateIpValidation()
        {
            string updatedObject = _channelConnectionSettings.Ip;
            _ipValidator?.UpdateValidationObject(updatedObject);
        }

        /// <summary>
        /// The string passed on is the current Login. The validator was also given the full
        /// settings and BasicCameraSettingsVm, so its result may depend on them.
        /// </summary>
        public void UpdateLoginValidation()
        {
            string updatedObject = _channelConnectionSettings.Login;
            _loginValidator?.UpdateValidationObject(updatedObject);
        }

        public void UpdatePasswordValidation()
        {
            string updatedObject = _channelConnectionSettings.Password;
            _passwordValidator?.UpdateValidationObject(updatedObject);
        }

        /// <summary>
        /// The result is stored before the event fires, so handlers that read IpValidationResult
        /// get the new value.
        /// </summary>
        private void OnIpValidationStatusChanged(ValidationResult validationResult)
        {
            IpValidationResult = validationResult;
            ValidationResultChanged?.Invoke();
        }

        private void OnLoginValidationStatusChanged(ValidationResult validationResult)
        {
            LoginValidationResult = validationResult;
            ValidationResultChanged?.Invoke();
        }

        private void OnPasswordValidationStatusChanged(ValidationResult validationResult)
        {
            PasswordValidationResult = validationResult;
            ValidationResultChanged?.Invoke();
        }
    }
}
