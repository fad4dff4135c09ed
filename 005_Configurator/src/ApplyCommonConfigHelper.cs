/*
 * Tells the user that a common configuration has been applied and picks the next step. When the
 * configurator was started from the standalone app and a client or standalone process is running,
 * the user may close it, and the standalone app is then signalled to start. Otherwise a plain info
 * message is shown. In the paths where the window stays open, a test request with the stored
 * credentials decides whether the connect-to-server view is shown again. The server info is kept
 * in a field so that test can read it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Localization;
using Gardalor.GUI;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor;
using Strings = Localization.Strings;

namespace Configurator
{
	class ApplyCommonConfigHelper
	{
		private ConfiguratorServerInfo _configuratorServerInfo;

		public void InformUserAboutConfigApplied(Visual owner, ConfiguratorServerInfo configuratorServerInfo)
		{
			// Must be set before IsAuthInfoChanged runs, since that check reads the credentials
			// from this field.
			_configuratorServerInfo = configuratorServerInfo;

			try
			{
				var confMain = owner as ConfiguratorMain;

				string msg = Strings.Configurator.ApplyCommonConfigForm.ApplyingConfigIsDone;
				if (confMain != null && confMain.IsRunFromStandalone && IsClientOrStandaloneLaunched())
				{
					if (GUIcommon.ConfirmDlg(confMain, msg + Environment.NewLine + Strings.Configurator.ApplyCommonConfigForm.CloseConfiguratorConfirm))
					{
						// The start notification goes out before this window closes.
						new InterproccessEventsExchange("scexchange.bin").SendEvent(new StartClientStandaloneNotify());
						confMain.Close();
					}
					else if (IsAuthInfoChanged())
					{
						ConfiguratorMain.GetConfiguratorMain.ShowConnectToServerView(null);
					}
				}
				else
				{
					GUIcommon.ShowInfo(owner, msg);
					if (IsAuthInfoChanged())
					{
						ConfiguratorMain.GetConfiguratorMain.ShowConnectToServerView(null);
					}
				}
			}
			catch (Exception e)
			{
				ConfiguratorMain.Logger.LogException(e, "InformUserAboutConfigApplying");
			}
		}

		/// <summary>
		/// A ConfigProviderException from the test request is taken to mean the stored credentials
		/// no longer work, and the returned data is discarded. Other exception types reach the
		/// caller's catch block and are logged there.
		/// </summary>
		private bool IsAuthInfoChanged()
		{
			try
			{
				var storageCredentials = _configuratorServerInfo.credentials;
				var advancedConfigProvider = new Configurator.Common.AdvancedConfigProvider(storageCredentials.GetServerUrl(),
					storageCredentials.AuthInfo, 60000);
				advancedConfigProvider.GetTimedServersConnectionsInfo();
				return false;
			}
			catch (ConfigProviderException)
			{
				return true;
			}
		}

		/// <summary>
		/// True when at least one process with either name is running; a failure to list processes
		/// is logged and counts as none running.
		/// </summary>
		private bool IsClientOrStandaloneLaunched()
		{
			try
			{
				bool client = Process.GetProcessesByName(ConfiguratorConstants.Client).Any();
				bool standalone = Process.GetProcessesByName(ConfiguratorConstants.Standalone).Any();
				return client || standalone;
			}
			catch (Exception e)
			{
				LogManager.LogException(e, "askodaksdpkpqedksakdpas");
				return false;
			}
		}
	}
}
