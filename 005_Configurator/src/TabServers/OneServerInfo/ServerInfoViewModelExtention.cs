/*
 * Extension methods that switch a server between the regular and replication roles by first
 * clearing the channel bindings the new role cannot keep. Each method counts the affected bindings
 * in vm.Config and asks the user through vm.UserInteractiveService only when there are some.
 * Bindings are rewritten in place, and only after consent. A false result means nothing was
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Configurator.TabServers.OneServerInfo
{
    internal static class ServerInfoViewModelExtention
    {
        /// <summary>
        /// Vm сервера может стать резервным сервером.
        /// </summary>
        /// <param name="vm">Vm сервера.</param>
        /// <returns>Если пользователь выберет "да",возвращает ture</returns>
        public static bool GetCanBeReplicationServer(this ServerInfoViewModel vm)
        {
            var config = vm.Config;
            var server = vm.ServerItemVm.SecServer;
            if (server == null)
                return false;
            if (!vm.CanBeReplicationServer)
                return false;
            // A single binding is counted in both totals when this server is both its main and its
            // reserved server.
            var amountMainChByrServer =
                config.ChannelsBindings.Values.Count(a => a.ServerId == server.Id);

            var amountResChByrServer =
                config.ChannelsBindings.Values.Count(a => a.ReservedServerId == server.Id);

            var isChDetach = amountMainChByrServer > 0 || amountResChByrServer > 0;

            if (isChDetach &&
                !vm.UserInteractiveService.CanDetachAllChannelsFromServers(amountMainChByrServer, amountResChByrServer))
                return false;

            // Candidates for the detached main channels are the servers other than this one that
            // are not replication servers. With exactly one candidate the channels move to it:
            // with servers A (this one), B regular and C replication, they move to B. With no
            // candidate or several, their ServerId becomes Guid.Empty.
            var guids = new List<Guid>();
            foreach (var secServer in config.Servers)
            {
                if (secServer.IsReplicationServer) continue;
                if (secServer.Id == server.Id) continue;
                guids.Add(secServer.Id);
            }
            var changeToGuid = guids.Count == 1 ? guids.First() : Guid.Empty;

            foreach (var item in config.ChannelsBindings)
            {
                if (item.Value.ServerId == server.Id)
                {
                    item.Value.ServerId = changeToGuid;
                }
                // Reserved bindings to this server are cleared, not reassigned.
                if (item.Value.ReservedServerId == server.Id)
                {
                    item.Value.ReservedServerId = Guid.Empty;
                }
            }
            return true;
        }

        /// <summary>
        /// Vm сервера может стать регулярным сервером.
        /// </summary>
        /// <param name="vm">Vm сервера.</param>
        /// <returns>Если пользователь выберет "да", возвращает ture.</returns>
        public static bool GetCanBeNonReplicationServer(this ServerInfoViewModel vm)
        {
            var config = vm.Config;
            var server = vm.ServerItemVm.SecServer;
            if (server == null)
                return false;

            var amountMainChBySerer =
                config.ChannelsBindings.Values.Count(a => a.ReplicationServerId == server.Id);

            // With no replication bindings the role change needs neither a prompt nor any edits.
            if(amountMainChBySerer ==0)
                return true;

            if (!vm.UserInteractiveService.CanDetachAllReplicationChannelsFromServers(amountMainChBySerer))
                return false;

            foreach (var item in config.ChannelsBindings)
            {
                if (item.Value.ReplicationServerId == server.Id)
                {
                    item.Value.ReplicationServerId = Guid.Empty;
                }
            }
            return true;
        }
    }
}
