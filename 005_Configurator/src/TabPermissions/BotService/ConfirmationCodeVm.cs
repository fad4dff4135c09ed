/*
 * Holds a confirmation code and re-runs a string validator, built with the empty-code message, on
 * every assignment. Results arrive through the validator's status-changed event and are copied
 * into ConfirmationCodeValidationResult for binding.
 */
using GUISDK.Helpers;
using GUISDK.Validators;
using Configurator.SettingsValidator;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabPermissions.BotService
{
	internal class ConfirmationCodeVm : BaseViewModel
	{
		private readonly StringValidator _confirmationCodeValidator;

		public ConfirmationCodeVm()
        {
			_confirmationCodeValidator = new StringValidator(Strings.Configurator.BotService.EmptyConfirmationCode);
			_confirmationCodeValidator.ValidationStatusChanged += OnConfirmationCodeValidationStatusChanged;
		}

		public string ConfirmationCode
		{
			get => NotifyPropertyGet(() => ConfirmationCode);
			set
			{
				NotifyPropertySet(() => ConfirmationCode, value);
				UpdateValidationConfirmationCode();
			}
		}

		public ValidationResult ConfirmationCodeValidationResult
		{
			get => NotifyPropertyGet(() => ConfirmationCodeValidationResult);
			set => NotifyPropertySet(() => ConfirmationCodeValidationResult, value);
		}

		/// <summary>
		/// Public so callers can force validation, for example before the code was ever set. The
		/// outcome arrives only through the event, not as a return value.
		/// </summary>
		public void UpdateValidationConfirmationCode()
		{
			_confirmationCodeValidator.UpdateValidationObject(ConfirmationCode);
		}

		private void OnConfirmationCodeValidationStatusChanged(ValidationResult validationResult)
		{
			ConfirmationCodeValidationResult = validationResult;
		}
	}
}
