/*
 * Edits a ProxySettings object through bindable properties: each setter stores the value in the
 * view model, then writes it into the settings object passed to the constructor.
 */
using Gardalor.Proxy;
using GUISDK.Helpers;

namespace Configurator.TabPermissions.BotService
{
	internal class BotServiceProxySettingsVm : BaseViewModel
	{
		private readonly ProxySettings _proxySettings;

		public BotServiceProxySettingsVm(ProxySettings proxySettings)
		{
			_proxySettings = proxySettings;
		}

		/// <summary>
		/// Getters read the view model's own store, not _proxySettings, so existing settings values
		/// are not shown until each property is set.
		/// </summary>
		public bool IsProxyActive
		{
			get { return NotifyPropertyGet(() => IsProxyActive); }
			set
			{
				NotifyPropertySet(() => IsProxyActive, value);
				// Reads back the value just stored, so this line must follow NotifyPropertySet.
				_proxySettings.IsProxyEnabled = IsProxyActive;
			}
		}

		public string ProxyServer
		{
			get { return NotifyPropertyGet(() => ProxyServer); }
			set
			{
				NotifyPropertySet(() => ProxyServer, value);
				_proxySettings.IpAddress = ProxyServer;
			}
		}

		public int ProxyPort
		{
			get { return NotifyPropertyGet(() => ProxyPort); }
			set
			{
				NotifyPropertySet(() => ProxyPort, value);
				_proxySettings.Port = ProxyPort;
			}
		}

		public string ProxyLogin
		{
			get { return NotifyPropertyGet(() => ProxyLogin); }
			set
			{
				NotifyPropertySet(() => ProxyLogin, value);
				_proxySettings.Login = ProxyLogin;
			}
		}

		public string ProxyPassword
		{
			get { return NotifyPropertyGet(() => ProxyPassword); }
			set
			{
				NotifyPropertySet(() => ProxyPassword, value);
				_proxySettings.Password = ProxyPassword;
			}
		}
	}
}
