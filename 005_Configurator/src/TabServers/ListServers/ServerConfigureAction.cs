/*
 * Pairs a context-menu action with the server list item it applies to; both are fixed at
 * construction.
 */
using GUISDK;

namespace Configurator.TabServers.ListServers
{
    class ServerConfigureAction
    {
        public ServerConfigureAction(ContextMenuAction contextMenuAction, ServerItemVm serverItemVm)
        {
            ContextMenuAction = contextMenuAction;
            ServerItemVm = serverItemVm;
        }

        public ContextMenuAction ContextMenuAction { get; }
        public ServerItemVm ServerItemVm { get; }
    }
}
