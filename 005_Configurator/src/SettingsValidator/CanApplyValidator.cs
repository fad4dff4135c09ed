/*
 * Turns the apply view model's error count into a validation result: no result without a model,
 * the base empty result at zero errors, and otherwise one error carrying the localized
 * errors-found text.
 */
using Configurator.TabApplying;
using Configurator.Utils;
using GUISDK;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator
{
	internal class CanApplyValidator : ObjectValidator<ApplyingConfigVm>
	{
		protected override ValidationResult GetValidationResult()
		{
			ValidationResult result;
			if (base.ObjectToValidate == null)
			{
				result = ValidationResult.Empty;
			}
			else if (base.ObjectToValidate.ErrorCount == 0)
			{
				result = base.GetEmptyValidationResult();
			}
			else
			{
				result = new ValidationResult(ValidationStatus.Error, Strings.Configurator.ApplyCommonConfigForm.ErrorsFound);
			}
			return result;
		}
	}
}
