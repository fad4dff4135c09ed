/*
 * Validates the transmit-sound switch, a nullable bool where null gives the empty result. In group
 * mode the affected count comes from the camera feature settings' transmit-sound-active count and
 * total. For a single channel, turning transmission on gives a warning for a camera known to be a
 * doorphone.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    internal class TransmitSoundSettingsValidator : ObjectValidator<bool?>
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public TransmitSoundSettingsValidator(IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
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
                // The active count is read once and used by both branches below.
                int countOfChannelsWithTransmitSoundActive = _channelConnectionSettings.CameraFeaturesSettings.GetCountOfChannelsWithTransmitSoundActive();

                if (ObjectToValidate.Value == false)
                {
                    // Example: 20 channels, 8 of them transmitting sound; false reports 20 - 8 =
                    // 12, and true reports 8.
                    return new ApplyingMultiChannelsValidationResult(
                        _channelConnectionSettings.CameraFeaturesSettings.GetAllChannelsCount() - countOfChannelsWithTransmitSoundActive);
                }

                return new ApplyingMultiChannelsValidationResult(countOfChannelsWithTransmitSoundActive);
            }

            if (ObjectToValidate.Value)
            {
                if (_basicCameraSettingsVm.IsDoorphone.HasValue)
                {
                    // Uses the same doorphone warning message as the sound, I/O and proxy
                    // validators.
                    if (_basicCameraSettingsVm.IsDoorphone.Value)
                    {
                        return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ConnectionTab.ForDoorphoneIsStatus);
                    }
                }
            }

            // Reached for false, for a camera that is not a doorphone, and for an unset doorphone
            // flag.
            return GetEmptyValidationResult();
        }
    }
}
