/*
 * Accepts only a number above zero; null, zero or a negative value gives an Error with empty text.
 * For example, 0.5 is Valid and 0 is not.
 */
using GUISDK.Validators;
using ValidationResult = GUISDK.Validators.ValidationResult;
using ValidationStatus = GUISDK.ValidationStatus;

namespace Configurator.SettingsValidator
{
    internal class PositiveDoubleValidator : ObjectValidator<double?>
    {
        /// <summary>
        /// Clears the base class's stored previous result.
        /// </summary>
        public void ResetValidationResult()
        {
            PreviousResult = null;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (ObjectToValidate != null)
            {
                if (ObjectToValidate > 0)
                    return new ValidationResult(ValidationStatus.Valid, string.Empty);
            }

            return new ValidationResult(ValidationStatus.Error, string.Empty);
        }
    }
}
