/*
 * Validates the I/O switch, a nullable bool where null gives the empty result. In group mode it
 * reports a channel count from the camera feature settings. For a single channel, turning I/O on
 * gives a warning when the camera is known to be a doorphone.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    internal class IoSettingsValidator : ObjectValidator<bool?>
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public IoSettingsValidator(IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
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
                int countOfChannelsWithIoActive = _channelConnectionSettings.CameraFeaturesSettings.GetCountOfChannelsWithIoActive();

                if (ObjectToValidate.Value == false)
                {
                    // Example: 10 channels, 3 of them with I/O active, and the value false reports
                    // 10 - 3 = 7; the value true reports 3.
                    return new ApplyingMultiChannelsValidationResult(
                        _channelConnectionSettings.CameraFeaturesSettings.GetAllChannelsCount() - countOfChannelsWithIoActive);
                }

                return new ApplyingMultiChannelsValidationResult(countOfChannelsWithIoActive);
            }

            if (ObjectToValidate.Value)
            {
                // An unknown doorphone flag (null) is treated like "not a doorphone", so it gives
                // no warning.
                if (_basicCameraSettingsVm.IsDoorphone.HasValue)
                {
                    if (_basicCameraSettingsVm.IsDoorphone.Value)
                    {
                        return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ConnectionTab.ForDoorphoneIsStatus);
                    }
                }
            }

            // Also reached when the value is false, which never warns for one channel.
            return GetEmptyValidationResult();
        }
    }
}
