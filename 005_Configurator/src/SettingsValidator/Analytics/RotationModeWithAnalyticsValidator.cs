/*
 * Warns when a channel's analytics reads a stream that has a rotation mode set. It looks at the
 * stream chosen for analysis, Main or Alt, and checks the matching rotation mode in the channel's
 * general settings.
 */
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.SettingsValidator.Analytics
{
    internal class RotationModeWithAnalyticsValidator : ObjectValidator<IChannelAnalyticsSettings>
    {
        protected override ValidationResult GetValidationResult()
        {
            var analyticsStreamType = ObjectToValidate.AnalyseStreamType;

            // Each stream type is paired only with its own rotation setting. Any other analysed
            // stream type falls through to Valid.
            if (analyticsStreamType == Gardalor.StreamTypes.Main &&
                ObjectToValidate.ChannelGeneralSettings.MainStreamRotationMode != Gardalor.Config.RotationModes.None)
            {
                return new ValidationResult(ValidationStatus.Warning,
                    ChannelTab.CameraHasRotationModeWithAnalytics);
            }
            if (analyticsStreamType == Gardalor.StreamTypes.Alt &&
                ObjectToValidate.ChannelGeneralSettings.AltStreamRotationMode != Gardalor.Config.RotationModes.None)
            {
                return new ValidationResult(ValidationStatus.Warning,
                    ChannelTab.CameraHasRotationModeWithAnalytics);
            }

            return new ValidationResult(ValidationStatus.Valid, string.Empty);
        }
    }
}
