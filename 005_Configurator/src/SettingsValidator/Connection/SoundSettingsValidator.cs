/*
 * Validates the sound switch, a nullable bool where null gives the empty result. In group mode the
 * affected count comes from the camera feature settings, reached through the connection settings.
 * For a single channel, turning sound on gives a warning for a camera known to be a doorphone.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    internal class SoundSettingsValidator : ObjectValidator<bool?>
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public SoundSettingsValidator(IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _basicCameraSettingsVm = basicCameraSettingsVm;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (!ObjectToValidate.HasValue)
            {
                return GetEmptyValidationResult();
            }

            if (_basicCameraSettingsVm.IsGroupSettings)
            {
                int countOfChannelsWithSoundActive = _channelConnectionSettings.CameraFeaturesSettings.GetCountOfChannelsWithSoundActive();

                if (ObjectToValidate.Value == false)
                {
                    // Example: 15 channels, 5 of them with sound active; false reports 15 - 5 =
                    // 10, and true reports 5.
                    return new ApplyingMultiChannelsValidationResult(
                        _channelConnectionSettings.CameraFeaturesSettings.GetAllChannelsCount() - countOfChannelsWithSoundActive);
                }

                return new ApplyingMultiChannelsValidationResult(countOfChannelsWithSoundActive);
            }

            if (ObjectToValidate.Value)
            {
                // The flag must be present and true for the warning; an unset flag does not warn.
                if (_basicCameraSettingsVm.IsDoorphone.HasValue)
                {
                    if (_basicCameraSettingsVm.IsDoorphone.Value)
                    {
                        return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ConnectionTab.ForDoorphoneIsStatus);
                    }
                }
            }

            // Turning sound off for one channel always ends here.
            return GetEmptyValidationResult();
        }
    }
}
