/*
 * Checks a gateway text field by passing the bound value to IpHelper.IsValidGatewayField and
 * reporting its verdict.
 */
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.GUI;
using GUISDK;

namespace Configurator.CamDiscovery
{
	class GatewayFieldValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
		{
			// A value that is not a string reaches the check as null because of the as-cast.
			return new ValidationResult(IpHelper.IsValidGatewayField(value as string), null);
		}
	}
}
