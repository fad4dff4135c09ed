using Gardalor;
using Gardalor.Util;
using GUISDK;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator
{
	/// <summary>
	/// Only GardalorException counts as invalid; any other exception from parsing, such as for null
	/// input, is not caught here.
	/// </summary>
	internal class UrlValidator : ObjectValidator<string>
	{
		protected override ValidationResult GetValidationResult()
		{
			ValidationResult result;
			try
			{
				UrlHelper.GetHostAndPortFromUrl(base.ObjectToValidate);
				result = ValidationResult.Empty;
			}
			catch (GardalorException)
			{
				string error = Strings.Configurator.ServersTab.WrongNetworkAddress;
				result = new ValidationResult(ValidationStatus.Error, error);
			}
			return result;
		}
	}
}
