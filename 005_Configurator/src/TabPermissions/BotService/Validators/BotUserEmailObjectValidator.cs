/*
 * Validates the email text of the bot user dialog, accepting either one address or several
 * separated entries. Edit mode skips validation entirely. Otherwise the text is split and passed
 * to the multi-email or single-email check, and that check's result maps to an Ok or Error status
 * with a localized message.
 */
using Configurator.SettingsValidator;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;
using Strings = Localization.Strings;

namespace Configurator.TabPermissions.BotService.Validators
{
    internal class BotUserEmailObjectValidator : ObjectValidator<string>
    {
        private readonly IBotUsersEmailsValidator _botUsersEmailsValidator;
        private readonly ITextSplitter _textSplitter;
        private readonly bool _isEdit;

        public BotUserEmailObjectValidator(IBotUsersEmailsValidator botUsersEmailsValidator, ITextSplitter textSplitter, bool isEdit)
        {
            _botUsersEmailsValidator = botUsersEmailsValidator;
            _isEdit = isEdit;
            _textSplitter = textSplitter;
        }

        protected override ValidationResult GetValidationResult()
        {
            // Edit mode always returns Ok with no message.
            if (_isEdit)
            {
                return new ValidationResult(ValidationStatus.Ok, string.Empty);
            }

            var email = ObjectToValidate;
            // Empty input is Ok and shows the input hint; the dialog's own non-empty check keeps
            // OK disabled.
            if (string.IsNullOrEmpty(email))
            {
                return new ValidationResult(ValidationStatus.Ok, Strings.Configurator.BotService.AddBotUserEmailInfo);
            }

            var emailArray = _textSplitter.SplitText(email);

            BotUsersEmailsValidatorResult result;
            // Only a split into more than one entry uses the multi-email check; a single entry is
            // checked as the original text, not the split result.
            if (emailArray.Length > 1)
            {
                result = _botUsersEmailsValidator.ValidateEmails(emailArray);
            }
            else
            {
                result = _botUsersEmailsValidator.ValidateEmail(email);
            }

            switch (result)
            {
                case BotUsersEmailsValidatorResult.Valid:
                    return new ValidationResult(ValidationStatus.Ok,
                        Strings.Configurator.BotService.AddBotUserEmailInfo);
                case BotUsersEmailsValidatorResult.NotCorrectEmail:
                    return new ValidationResult(ValidationStatus.Error, result.GetLocalizedDescription());
                case BotUsersEmailsValidatorResult.EmailAlreadyRegistred:
                    return new ValidationResult(ValidationStatus.Error, result.GetLocalizedDescription());
                case BotUsersEmailsValidatorResult.DuplicateEmailsInMultiAddition:
                    return new ValidationResult(ValidationStatus.Error, result.GetLocalizedDescription());
                // Any other result is treated as Ok but still shows its description.
                default:
                    return new ValidationResult(ValidationStatus.Ok, result.GetLocalizedDescription());
            }
        }
    }
}
