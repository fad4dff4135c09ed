/*
 * Validates the device login. For a single channel an empty or null login is a warning. In group
 * mode an empty login means there is nothing to apply, while a non-empty one is reported as
 * applying to every channel.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    class LoginValidator : ObjectValidator<string>
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public LoginValidator(IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (!_basicCameraSettingsVm.IsGroupSettings)
            {
                return GetValidationResultForOneChannel();
            }

            // In group mode an empty field gives no warning, unlike the single-channel branch.
            if (string.IsNullOrEmpty(ObjectToValidate))
            {
                return new ValidationResult(ValidationStatus.Information, string.Empty);
            }

            // The count is the total number of channels, not only those whose login differs.
            return new ApplyingMultiChannelsValidationResult(_channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount());
        }

        private ValidationResult GetValidationResultForOneChannel()
        {
            // Null and the empty string are treated alike and both give the warning.
            if (string.IsNullOrEmpty(ObjectToValidate))
            {
                return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ChannelSettingsEditor.DeviceLoginNotSpecified);
            }

            return new ValidationResult(ValidationStatus.Information, string.Empty);
        }
    }
}
