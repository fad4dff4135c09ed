/*
 * Checks a nullable port number: null gives a port-not-specified error, values outside 1 to 65535
 * (for example 0 or 70000) give a wrong-address error, and anything in range gives no result.
 */
using GUISDK;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator
{
	internal class PortValidator : ObjectValidator<int?>
	{
		protected override ValidationResult GetValidationResult()
		{
			string error;
			if (base.ObjectToValidate == null)
			{
				error = Strings.Configurator.ServersTab.PortNotSpecified;
				return new ValidationResult(ValidationStatus.Error, error);
			}
			if (base.ObjectToValidate >= 1 && base.ObjectToValidate <= 65535)
			{
				return ValidationResult.Empty;
			}
			error = Strings.Configurator.ServersTab.WrongNetworkAddress;
			return new ValidationResult(ValidationStatus.Error, error);
		}

		private const int MinPort = 1;

		private const int MaxPort = 65535;
	}
}
