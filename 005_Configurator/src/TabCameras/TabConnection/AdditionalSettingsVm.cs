/*
 * Edits two extra connection flags, narrow and proxy, for one channel: each setter copies the
 * value into the shared ChannelConnectionSettings and then hands the new value to its validator.
 * Each validator's ValidationStatusChanged event is relayed into a result property the view can
 * bind. The constructor must create and subscribe both validators before it seeds the flags from
 * the saved settings. A doorphone camera has the proxy forced on and locked.
 */
using Localization;
using GUISDK.Helpers;
using Gardalor;
using GUISDK.Validators;
using Configurator.SettingsValidator;
using Configurator.SettingsValidator.Connection;

namespace Configurator.TabCameras.TabConnection
{
    class AdditionalSettingsVm:BaseViewModel
    {
        BasicCameraSettingsVm _basicCameraSettingsVm;
        readonly ChannelConnectionSettings _channelConnectionSettings;
        /// <summary>
        /// Checks the narrow flag; UpdateIsNarrowValidator rebuilds its validation object on every
        /// change.
        /// </summary>
        private readonly ApplyingChannelsCountValidator _isNarrowValidator;
        private readonly ProxySettingsValidator _isProxyValidator;

        public bool? IsNarrowActive
        {
            get { return NotifyPropertyGet(() => IsNarrowActive); }
            set
            {
                NotifyPropertySet(() => IsNarrowActive, value);
                // Written straight into the settings object passed to the constructor, so the
                // shared settings follow the flag as soon as the view changes it.
                _channelConnectionSettings.IsNarrow = value;
                UpdateIsNarrowValidator();
            }
        }

        public bool? IsProxySettingBlocked
        {
            get { return NotifyPropertyGet(() => IsProxySettingBlocked); }
            set { NotifyPropertySet(() => IsProxySettingBlocked, value); }
        }

        public bool? IsProxyActive
        {
            get { return NotifyPropertyGet(() => IsProxyActive); }
            set
            {
                NotifyPropertySet(() => IsProxyActive, value);
                _channelConnectionSettings.IsProxyActive = value;
                UpdateIsProxyValidator();
            }
        }

        public ValidationResult IsNarrowValidationResult
        {
            get { return NotifyPropertyGet(() => IsNarrowValidationResult); }
            private set { NotifyPropertySet(() => IsNarrowValidationResult, value); }
        }

        public ValidationResult ConnectThroughServerValidationResult
        {
            get { return NotifyPropertyGet(() => ConnectThroughServerValidationResult); }
            private set { NotifyPropertySet(() => ConnectThroughServerValidationResult, value); }
        }

        public AdditionalSettingsVm(ChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;

            // Both validators are created and subscribed before the flags are seeded, because
            // those setters call the Update methods, which would otherwise dereference null
            // fields.
            _isNarrowValidator = new ApplyingChannelsCountValidator();
            _isNarrowValidator.ValidationStatusChanged += IsNarrowOnValidationStatusChanged;

            _isProxyValidator = new ProxySettingsValidator(channelConnectionSettings, basicCameraSettingsVm);
            _isProxyValidator.ValidationStatusChanged += IsProxyOnValidationStatusChanged;

            IsNarrowActive = _channelConnectionSettings.IsNarrow;
            IsProxyActive = _channelConnectionSettings.IsProxyActive;
            // IsDoorphone is nullable, so null counts as not a doorphone; for a doorphone the
            // loaded proxy value is overwritten with true, which also writes true back to the
            // settings.
            if (_basicCameraSettingsVm.IsDoorphone == true)
            {
                IsProxyActive = true;
                IsProxySettingBlocked = true;
            }
            else
            {
                IsProxySettingBlocked = false;
            }
        }

        private void IsNarrowOnValidationStatusChanged(ValidationResult validationResult)
        {
            IsNarrowValidationResult = validationResult;
        }
       
        private void IsProxyOnValidationStatusChanged(ValidationResult validationResult)
        {
            ConnectThroughServerValidationResult = validationResult;
        }

        private void UpdateIsNarrowValidator()
        {
            // Each call builds a fresh multi-channel validator and validation object that capture
            // the current narrow flag and the basic camera settings.
            var multiChannelValidator = new AdditionalSettingsMultiChannelValidator(_channelConnectionSettings);
            var isNarrowValidationObject = new EnabledFeatureSettings(IsNarrowActive, _basicCameraSettingsVm,
                multiChannelValidator);
            _isNarrowValidator.UpdateValidationObject(isNarrowValidationObject);
        }

        private void UpdateIsProxyValidator()
        {
            _isProxyValidator.UpdateValidationObject(IsProxyActive);
        }
    }
}
