/*
 * Validates a monitoring address by actually connecting to it. A missing object gives no result,
 * while a blank URL or a failed host lookup, port parse or connection gives an error with the same
 * not-configured text.
 */
using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;
using Configurator.Utils;
using GUISDK;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.SettingsValidator
{
	internal class MonitoringAddressValidator : ObjectValidator<MonitoringInfo>
	{
		protected override ValidationResult GetValidationResult()
		{
			ValidationResult result;
			if (base.ObjectToValidate == null)
			{
				result = ValidationResult.Empty;
			}
			else if (string.IsNullOrWhiteSpace(base.ObjectToValidate.MonitoringUrl))
			{
				result = new ValidationResult(ValidationStatus.Error, Strings.Configurator.Monitoring.NotConfigured);
			}
			else if (!this.CheckMonitoringAddress(base.ObjectToValidate.MonitoringUrl))
			{
				result = new ValidationResult(ValidationStatus.Error, Strings.Configurator.Monitoring.NotConfigured);
			}
			else
			{
				result = ValidationResult.Empty;
			}
			return result;
		}

		private bool CheckMonitoringAddress(string monitoringAddress)
		{
			bool result;
			// Every exception from parsing or connecting is caught and turned into false, so
			// callers cannot tell a malformed URL from an unreachable server.
			try
			{
				string host = UrlHelper.GetHostFromUrl(monitoringAddress);
				int port = UrlHelper.GetPortFromUrl(monitoringAddress, 8889);
				NetHelper.CheckConnect(host, port);
				result = true;
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}
	}
}
