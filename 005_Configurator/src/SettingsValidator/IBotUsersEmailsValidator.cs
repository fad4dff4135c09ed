/*
 * Declares email checks for bot users, for one address or a batch, each giving one result whose
 * Description attribute carries a dotted key string.
 */
using System.ComponentModel;

namespace Configurator.SettingsValidator
{
	internal interface IBotUsersEmailsValidator
	{
		BotUsersEmailsValidatorResult ValidateEmail(string email);

		BotUsersEmailsValidatorResult ValidateEmails(string[] emails);
	}

	internal enum BotUsersEmailsValidatorResult
	{
		[Description("Configurator.BotService.EmailValidationResult.Valid")]
		Valid,
		[Description("Configurator.BotService.EmailValidationResult.NotCorrectEmail")]
		NotCorrectEmail,
		[Description("Configurator.BotService.EmailValidationResult.EmailAlreadyRegistred")]
		EmailAlreadyRegistred,
		/// <summary>
		/// This key differs from the member name; lookups go by the attribute string.
		/// </summary>
		[Description("Configurator.BotService.EmailValidationResult.EnteredDuplicateEmails")]
		DuplicateEmailsInMultiAddition
	}
}
