/*
 * Checks candidate bot-user email addresses, one at a time or as a batch, and returns the first
 * failing reason as a result code. Each address must pass the injected format check and must not
 * match the Email of any user in the storage's cached bot-user list. A batch is rejected as a
 * whole if it repeats an entry.
 */
using System.Linq;
using Gardalor.Config;
using Gardalor.GUI.Mail;
using Configurator.Utils;

namespace Configurator.SettingsValidator
{
	internal class BotUsersEmailsValidator : IBotUsersEmailsValidator
	{
		public BotUsersEmailsValidator(IBotUsersStorage botUsersStorage, IEmailValidator emailValidator)
		{
			this._botUsersStorage = botUsersStorage;
			this._emailValidator = emailValidator;
		}

		public BotUsersEmailsValidatorResult ValidateEmail(string email)
		{
			return this.GetValidationResult(email);
		}

		public BotUsersEmailsValidatorResult ValidateEmails(string[] emails)
		{
			BotUsersEmailsValidatorResult result;
			// Distinct compares strings exactly and case-sensitively, so "a@x" and "A@x" are not
			// duplicates here; an empty array passes and yields Valid.
			if (emails.Distinct<string>().Count<string>() != emails.Length)
			{
				result = BotUsersEmailsValidatorResult.DuplicateEmailsInMultiAddition;
			}
			else
			{
				// Stops at the first failing address, so any later bad addresses go unreported.
				foreach (string email in emails)
				{
					BotUsersEmailsValidatorResult validationResult = this.GetValidationResult(email);
					if (validationResult != BotUsersEmailsValidatorResult.Valid)
					{
						return validationResult;
					}
				}
				result = BotUsersEmailsValidatorResult.Valid;
			}
			return result;
		}

		private BotUsersEmailsValidatorResult GetValidationResult(string email)
		{
			BotUsersEmailsValidatorResult result;
			if (!this._emailValidator.IsValidEmail(email))
			{
				result = BotUsersEmailsValidatorResult.NotCorrectEmail;
			}
			else if (this._botUsersStorage.GetCachedBotUsers().FirstOrDefault((BotUser user) => user.Email == email) != null)
			{
				result = BotUsersEmailsValidatorResult.EmailAlreadyRegistred;
			}
			else
			{
				result = BotUsersEmailsValidatorResult.Valid;
			}
			return result;
		}

		private readonly IBotUsersStorage _botUsersStorage;

		private readonly IEmailValidator _emailValidator;
	}
}
