/*
 * Rejects a null or empty string with an Error carrying the message given at construction. Any
 * other text, even whitespace only, is Valid.
 */
using GUISDK.Validators;
using ValidationResult = GUISDK.Validators.ValidationResult;
using ValidationStatus = GUISDK.ValidationStatus;

namespace Configurator.SettingsValidator
{
    internal class StringValidator : ObjectValidator<string>
    {
        private readonly string _fieldCannotBeEmptyMessage;

        /// <summary>
        /// ChannelValidationStatusGetter uses this validator for the device address, with the
        /// address-not-specified text.
        /// </summary>
        public StringValidator(string fieldCannotBeEmptyMessage)
        {
            _fieldCannotBeEmptyMessage = fieldCannotBeEmptyMessage;
        }

        protected override ValidationResult GetValidationResult()
        {
            if (string.IsNullOrEmpty(ObjectToValidate))
                return new ValidationResult(ValidationStatus.Error, _fieldCannotBeEmptyMessage);
            return new ValidationResult(ValidationStatus.Valid, string.Empty);
        }
    }
}
