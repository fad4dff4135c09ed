/*
 * A warning result whose text tells how many channels a group change applies to; the given count
 * is filled into the ApplyToNChannels format string.
 */
using GUISDK;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.SettingsValidator
{
    internal class ApplyingMultiChannelsValidationResult : ValidationResult
    {
        public ApplyingMultiChannelsValidationResult(int applyingChannelsCount)
            : base(GetValidationStatus(), GetErrorString(applyingChannelsCount))
        {
        }

        private static string GetErrorString(int applyingChannelsCount)
        {
            return string.Format(ChannelsGroupEditor.ApplyToNChannels, applyingChannelsCount);
        }

        /// <summary>
        /// Static because it is called in the base constructor argument list, before the instance
        /// exists.
        /// </summary>
        private static ValidationStatus GetValidationStatus()
        {
            return ValidationStatus.Warning;
        }
    }
}
