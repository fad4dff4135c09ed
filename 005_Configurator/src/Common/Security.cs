using System;
using System.Configuration;

namespace Configurator
{
	/// <summary>
	/// How the configurator is deployed: in SaaS mode (appSettings "SaasMode" = true) the servers' licences are the
	/// service's, and the configurator installs none.
	/// </summary>
	internal static class Security
	{
		public static bool IsSaasMode()
		{
			bool saas;
			return bool.TryParse(ConfigurationManager.AppSettings["SaasMode"], out saas) && saas;
		}
	}
}
