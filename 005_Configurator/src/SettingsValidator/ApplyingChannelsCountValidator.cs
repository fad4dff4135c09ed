/*
 * Counts how many channels a group edit of an on/off feature will change, and reports that count
 * as a warning. The feature's multi-channel validator supplies the total channel count and the
 * number of channels that already have the feature on. If any input is missing, the result is the
 * empty one.
 */
namespace Configurator.SettingsValidator
{
    internal class ApplyingChannelsCountValidator : GUISDK.Validators.ObjectValidator<EnabledFeatureSettings>
    {
        protected sealed override GUISDK.Validators.ValidationResult GetValidationResult()
        {
            if (ObjectToValidate == null)
                return GetEmptyValidationResult();

            if (!ObjectToValidate.IsGroupSettings)
                return GetEmptyValidationResult();

            if (ObjectToValidate.MultiChannelValidator == null)
                return GetEmptyValidationResult();

            if (ObjectToValidate.IsFeatureEnabled == null)
                return GetEmptyValidationResult();

            var validator = ObjectToValidate.MultiChannelValidator;
            var channelsCount = GetTotalChannelsCount();

            // -1 marks that no count could be obtained; the check below turns it into the empty
            // result.
            var applyingChannelsCount = -1;

            // Turning the feature on touches the channels that already have it enabled; turning it
            // off touches the rest. For example, 10 channels with 3 enabled gives 10 - 3 = 7.
            if (ObjectToValidate.IsFeatureEnabled == true)
            {
                var countOfChannelsWithFeatureEnabled = validator.GetCountOfChannelsWithFeatureEnabled();
                if (countOfChannelsWithFeatureEnabled != null)
                    applyingChannelsCount = countOfChannelsWithFeatureEnabled.Value;
            }
            else
            {
                var countOfChannelsWithFeatureEnabled = validator.GetCountOfChannelsWithFeatureEnabled();
                if (countOfChannelsWithFeatureEnabled != null)
                    applyingChannelsCount = channelsCount - countOfChannelsWithFeatureEnabled.Value;
            }

            // Reached when GetCountOfChannelsWithFeatureEnabled returned null.
            if (applyingChannelsCount == -1)
                return GetEmptyValidationResult();

            return new ApplyingMultiChannelsValidationResult(applyingChannelsCount);
        }

        private int GetTotalChannelsCount()
        {
            return ObjectToValidate.MultiChannelValidator.GetAllChannelsCount();
        }
    }
}
