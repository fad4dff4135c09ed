/*
 * Contract for server-level operations. It binds the system using a connected config provider
 * together with authentication, user-interaction, wait-dialog and configurator-switch services. It
 * configures a selected server against the common config and the disabled features. It also asks a
 * server URL for extended server info.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.GUI.Authentication;
using Configurator.Common;
using System.Windows;

namespace Configurator.TabServers
{
    interface IServerOperationsExecutor
    {
        void BindSystem(IAdvancedConfigProvider connectedConfigProvider, ConfiguratorServerInfo configuratorServerInfo,
            CommonConfig config, Gardalor.GUI.Authentication.AuthHistoryController authHistoryController,
            IAuthenticationService authenticationService, IUserInteractiveService userInteractiveService,
            IWaitDialog waitDialog, IConfiguratorSwitch configuratorSwitch);

        void ConfigureServer(ConfiguratorServerInfo configuratorServerInfo, SecServer selectedServer,
            CommonConfig config, IDisabledFeaturesInfo disabledFeaturesInfo);
        ServerInfoEx TryGetServerInfo(string serverUrl);
    }
}
