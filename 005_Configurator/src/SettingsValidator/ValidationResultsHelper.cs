/*
 * Summarizes a provider's validation results: the status is Error if any result is an error and
 * None otherwise, and the text joins the error messages one per line.
 */
using System.Linq;
using Configurator.Common;
using GUISDK;

namespace Configurator.SettingsValidator
{
	internal static class ValidationResultsHelper
	{
		public static ValidationStatus GetValidationStatus(IValidationResultProvider resultProvider)
		{
			ValidationStatus result;
			if (resultProvider.GetValidationResults().Any((a) => a.Status == ValidationStatus.Error))
			{
				result = ValidationStatus.Error;
			}
			else
			{
				result = ValidationStatus.None;
			}
			return result;
		}

		public static string GetValidationText(IValidationResultProvider resultProvider)
		{
			string message = string.Empty;
			// Returning early when nothing failed also means the message below holds at least one
			// line, so removing its final newline cannot go out of range.
			if (ValidationResultsHelper.GetValidationStatus(resultProvider) == ValidationStatus.None)
			{
				return string.Empty;
			}
			foreach (GUISDK.Validators.ValidationResult result in resultProvider.GetValidationResults())
			{
				if (result.Status == ValidationStatus.Error)
				{
					message += string.Format("{0}\n", result.ErrorMessage);
				}
			}
			message = message.Remove(message.Length - 1);
			return message;
		}
	}
}
