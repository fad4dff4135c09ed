/*
 * Validates the device password only in group mode. There, a non-empty password is reported as
 * applying to every channel, and an empty one gives an information result with an empty message.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    class PasswordValidator : ObjectValidator<string>
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public PasswordValidator(IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (!_basicCameraSettingsVm.IsGroupSettings)
            {
                // A single channel's password is never checked; any value passes, including an
                // empty one.
                return GetEmptyValidationResult();
            }

            if (string.IsNullOrEmpty(ObjectToValidate))
            {
                return new ValidationResult(ValidationStatus.Information, string.Empty);
            }

            // The total channel count from the general settings is used as the affected count.
            return new ApplyingMultiChannelsValidationResult(_channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount());
        }
    }
}
