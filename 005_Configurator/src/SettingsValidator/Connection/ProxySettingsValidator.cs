/*
 * Validates the proxy switch, a nullable bool where null gives the empty result. In group mode it
 * reports a channel count built from the connection settings' proxy-active count and total. For a
 * single channel, turning the proxy on gives a warning when the camera is known to be a doorphone.
 */
using Configurator.TabCameras;
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    internal class ProxySettingsValidator : ObjectValidator<bool?>
    {
        private readonly IChannelConnectionSettings _channelConnectionSettings;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public ProxySettingsValidator(IChannelConnectionSettings channelConnectionSettings, BasicCameraSettingsVm basicCameraSettingsVm)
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
                int countOfChannelsWithProxyIsActive = _channelConnectionSettings.GetCountOfChannelsWithProxyIsActive();

                if (ObjectToValidate.Value == false)
                {
                    // Example: 6 channels, 4 of them with the proxy active; false reports 6 - 4 =
                    // 2, and true reports 4.
                    return new ApplyingMultiChannelsValidationResult(_channelConnectionSettings.ChannelGeneralSettings.GetAllChannelsCount() - countOfChannelsWithProxyIsActive);
                }

                return new ApplyingMultiChannelsValidationResult(countOfChannelsWithProxyIsActive);
            }

            if (ObjectToValidate.Value)
            {
                // A null doorphone flag gives no warning.
                if (_basicCameraSettingsVm.IsDoorphone.HasValue)
                {
                    if (_basicCameraSettingsVm.IsDoorphone.Value)
                    {
                        return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ConnectionTab.ForDoorphoneIsStatus);
                    }
                }
            }

            // Reached for false, for true on a camera that is not a doorphone, and for an unknown
            // doorphone flag.
            return GetEmptyValidationResult();
        }
    }
}
