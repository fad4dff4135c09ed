/*
 * Treats Guid.Empty as an unset value: it yields an Error carrying the message given at
 * construction. Any other Guid is Valid.
 */
using System;

namespace Configurator.SettingsValidator
{
    internal class GuidValidator : GUISDK.Validators.ObjectValidator<Guid>
    {
        private readonly string _fieldCannotBeEmptyMessage;


        /// <summary>
        /// ChannelValidationStatusGetter passes its model-not-selected text here.
        /// </summary>
        public GuidValidator(string fieldCannotBeEmptyMessage)
        {
            _fieldCannotBeEmptyMessage = fieldCannotBeEmptyMessage;
        }


        protected override GUISDK.Validators.ValidationResult GetValidationResult()
        {
            if (ObjectToValidate == Guid.Empty)
                return new GUISDK.Validators.ValidationResult(GUISDK.ValidationStatus.Error, _fieldCannotBeEmptyMessage);
            return new GUISDK.Validators.ValidationResult(GUISDK.ValidationStatus.Valid, string.Empty);
        }
    }
}
