/*
 * Turns the status of a channel connection test into a validation result. A test that has not yet
 * run, or one that failed, is an error; any other status gives an information result with an empty
 * message. The status can be set from outside, and the result read on demand.
 */
using GUISDK;
using GUISDK.Validators;
using Strings = Localization.Strings;
using Configurator.TabCameras.TestConnection;

namespace Configurator.SettingsValidator.Connection
{
    class ChannelTestValidator : ObjectValidator<ChannelConnectionTestStatus>
    {
        public void SetInitialTestingStatus(ChannelConnectionTestStatus initialStatus)
        {
            ObjectToValidate = initialStatus;
            // Sets the status directly and resets PreviousResult to null in the same call.
            PreviousResult = null;
        }

        public ValidationResult GetTestValidationResult()
        {
            // Lets callers outside the class get the result for the current status straight from
            // GetValidationResult.
            return GetValidationResult();
        }

        protected override ValidationResult GetValidationResult()
        {
            if (ObjectToValidate == ChannelConnectionTestStatus.NotYetRun)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ChannelSettingsEditor.ChannelWasNotTestedAfterChangingSettings);
            }

            if (ObjectToValidate == ChannelConnectionTestStatus.Failed)
            {
                return new ValidationResult(ValidationStatus.Error, Strings.Configurator.ChannelSettingsEditor.CriticalErrorDuringTesting);
            }

            return new ValidationResult(ValidationStatus.Information, string.Empty);
        }
    }
}
