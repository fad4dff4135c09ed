/*
 * Produces a warning describing the on or off state of one channel or of a group. The mode is
 * fixed at construction. In group mode the message includes the total channel count from the
 * general settings, and an unset value gives the empty result in both modes.
 */
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator.Connection
{
    internal class IsChannelDisabledValidator : ObjectValidator<bool?>
    {
        private readonly bool _isGroupSettings;
        private readonly IChannelGeneralSettings _channelGeneralSettings;

        public IsChannelDisabledValidator(bool isGroupSettings, IChannelGeneralSettings channelGeneralSettings)
        {
            _isGroupSettings = isGroupSettings;
            _channelGeneralSettings = channelGeneralSettings;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (_isGroupSettings)
            {
                if (!ObjectToValidate.HasValue)
                {
                    return GetEmptyValidationResult();
                }
                else
                {
                    // True selects the "on" message and false the "off" one. Both insert the same
                    // total count; with 8 channels, the message is formatted with 8.
                    if (ObjectToValidate == true)
                    {
                        return new ValidationResult(ValidationStatus.Warning, string.Format(Strings.Configurator.ChannelTab.AllCamerasIsOnHelp, _channelGeneralSettings.GetAllChannelsCount()));
                    }

                    return new ValidationResult(ValidationStatus.Warning, string.Format(Strings.Configurator.ChannelTab.AllCamerasIsOffHelp, _channelGeneralSettings.GetAllChannelsCount()));
                }
            }
            else
            {
                // Lifted comparisons on bool? are false for null, so null skips both checks and
                // reaches the empty result.
                if (ObjectToValidate == true)
                {
                    return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ChannelTab.CameraIsOnHelp);
                }
                if (ObjectToValidate == false)
                {
                    return new ValidationResult(ValidationStatus.Warning, Strings.Configurator.ChannelTab.CameraIsOffHelp);
                }
                return GetEmptyValidationResult();
            }
        }
    }
}
