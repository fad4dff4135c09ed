/*
 * Carries out server operations that open modal windows or query a server: binding the system,
 * editing a server's settings, and fetching server info from a URL. Both dialogs take the
 * currently active window as their owner.
 */
namespace Configurator.TabServers
{
    using System;
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.Config;
using Gardalor.GUI.Authentication;
    using Gardalor.GUI;
    using Gardalor.GUI.Authentication;
    using Common;
    using ListServers;

    internal class ServerOperationsExecutor : IServerOperationsExecutor
    {
        /// <summary>
        /// Works only when the provider is an AdvancedConfigProvider; any other provider returns
        /// without showing a window.
        /// </summary>
        public void BindSystem(
            IAdvancedConfigProvider connectedConfigProvider,
            ConfiguratorServerInfo configuratorServerInfo,
            CommonConfig config,
            AuthHistoryController authHistoryController,
            IAuthenticationService authenticationService,
            IUserInteractiveService userInteractiveService,
            IWaitDialog waitDialog,
            IConfiguratorSwitch configuratorSwitch)
        {
            var configProviderWithChange = connectedConfigProvider as AdvancedConfigProvider;
            if (configProviderWithChange == null)
            {
                return;
            }

            var bindSystemWindow = new BindSystemWindow(
                configProviderWithChange,
                false,
                config,
                authHistoryController,
                authenticationService,
                userInteractiveService,
                waitDialog,
                configuratorServerInfo,
                configuratorSwitch);

            // The active window owns the modal dialog and gets focus back after it closes; with no
            // active window the dialog has no owner and nothing is refocused.
            var activeWindow = Gardalor.GUI.GUIcommon.FindActiveWindow();
            bindSystemWindow.Owner = activeWindow;
            bindSystemWindow.ShowDialog();
            activeWindow?.Focus();
        }

        public void ConfigureServer(ConfiguratorServerInfo configuratorServerInfo, SecServer selectedServer, CommonConfig config, IDisabledFeaturesInfo disabledFeaturesInfo)
        {
            var owner = Gardalor.GUI.GUIcommon.FindActiveWindow();
            var serverSettingsWindow = new ServerSettingsWindow { Owner = owner };
            // The settings window takes its owner's title, or an empty title when there is no
            // owner.
            serverSettingsWindow.Title = owner != null ? owner.Title : string.Empty;
            var authInfo = configuratorServerInfo.Credentials.GetServerAuthInfo();
            // The connection info pairs the selected server's address and port with the user name,
            // password and user type from the stored credentials.
            var sysInfo = new SysServerConnectInfos(selectedServer.Ip, selectedServer.Port, authInfo.UserName, authInfo.Password, authInfo.UserType);
            serverSettingsWindow.Initialize(selectedServer.Id, selectedServer.IsReplicationServer, config, sysInfo, disabledFeaturesInfo);
            serverSettingsWindow.ShowDialog();
        }

        /// <summary>
        /// Returns null when the request throws or when the response is not a ServerInfoEx; the
        /// using block disposes the request service in both cases.
        /// </summary>
        public ServerInfoEx TryGetServerInfo(string serverUrl)
        {
            try
            {
                using (var serverRequestCrt = new ServerRequestService(new ServerInfoRequest(serverUrl)))
                {
                    return serverRequestCrt.GetResponse() as ServerInfoEx;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
