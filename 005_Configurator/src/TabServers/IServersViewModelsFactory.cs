/*
 * Factory contract for the servers tab. Its parameterless methods build the main, list,
 * selected-server, multi-server, monitoring and camera-binding view models and the list model. The
 * remaining methods build per-server view models from a list item, its ServerInfo, or license
 * parameters together with the server config.
 */
using Gardalor.Config;
using Configurator.TabServers.ListServers;
using Configurator.TabServers.Monitoring;
using Configurator.TabServers.MultiServerInfo;
using Configurator.TabServers.OneServerInfo;

namespace Configurator.TabServers
{
    interface IServersViewModelsFactory
    {
        MainServerVm CreateMainServerVm();
        ServersListVm CreateServersListVm();
        SelectedServerInfoVm CreateSelectedServerInfoVm();
        SelectedMultiServerInfoVm CreateSelectedMultiServerInfoVm();

        ServersListModel CreateServersListModel();
        /// <summary>
        /// This method and the address-and-port editor both take a list item paired with its
        /// ServerInfo.
        /// </summary>
        ServerInfoViewModel CreateServerInfoViewModel(ServerItemVm serverItemVm, Gardalor.ClientServer.ServerInfo serverInfo);
        ServerAddressAndPortEditorVm CreateServerAddressAndPortEditorVm(ListServers.ServerItemVm serverItemVm, Gardalor.ClientServer.ServerInfo serverInfo);
        LicParamsVm CreateLicParamsVm(LicParams licParams, Gardalor.ClientServer.ServerInfo serverInfo, SecServer secServer);
        MonitoringSettingsVm CreateMonitoringSettingsVm();
        MultiServerCamerasBindingVm CreateMultiServerCamerasBindingVm();
    }
}
