/*
 * Holds the rules that decide whether a ServerInfoViewModel's replication flag may be switched on
 * or off; its IsReplicationServer setter calls them before accepting a change. Both rules read the
 * view model's Config, its SecServer and its CanBeReplicationServer flag, and both return false
 * whenever CanBeReplicationServer is false.
 */
using Configurator.TabServers.ListServers;
using System;

namespace Configurator.TabServers.OneServerInfo
{
    internal static class ServerInfoViewModelExtention
    {
        /// <summary>
        /// Turning replication off is allowed in three cases. First, there is more than one server
        /// and this server holds the flag while no entry in Config.Servers does. Second, some entry
        /// holds the flag and this server is not both the event server and a replicator. Third, the
        /// first server with a different Id has JoinType MigratedAndNeedToBeApproved; Array.Find
        /// yields null when there is no such server, which makes this last test false.
        /// </summary>
        public static bool GetCanBeNonReplicationServer(this ServerInfoViewModel vm)
        {
            var otherServersJoinedStateArr = Array.Find(vm.Config.Servers, sec => sec.Id != vm.ServerItemVm.SecServer.Id)?.JoinType;
            var isOtherServerReplicate = Array.Exists(vm.Config.Servers, sec => sec.IsReplicationServer);
            var isThisServerAloneReplica = (vm.Config.ServersCount > 1 && !isOtherServerReplicate && vm.ServerItemVm.SecServer.IsReplicationServer);
            // Если это ивент сервер и он же репликатор уже нет смысла...
            var isEventServerEventReplicator = (vm.ServerItemVm.SecServer.Id == vm.Config.EventServerId) && vm.ServerItemVm.SecServer.IsReplicationServer;
            isThisServerAloneReplica = isThisServerAloneReplica && vm.ServerItemVm.SecServer.IsReplicationServer == true;
            bool result1 = isThisServerAloneReplica && vm.CanBeReplicationServer;
            bool result2 = (!isEventServerEventReplicator && vm.CanBeReplicationServer && isOtherServerReplicate)
                || ((vm.CanBeReplicationServer && otherServersJoinedStateArr == JoinTypeEnum.MigratedAndNeedToBeApproved));

            return result1 || result2;
        }
        
        /// <summary>
        /// Besides CanBeReplicationServer, this needs the server to be On and not already a
        /// replicator. Example: with two servers and this one being EventServerId, the result is
        /// false even when it is On and CanBeReplicationServer is true.
        /// </summary>
        public static bool GetCanBeReplicationServer(this ServerInfoViewModel vm)
        {
            var result = (vm.CanBeReplicationServer && !vm.IsReplicationServer);
            result &= (vm.ServerOnOffStatus == ServerOnOffStatus.On);
            if(vm.ServerItemVm.SecServer.Id == vm.Config.EventServerId && vm.Config.ServersCount > 1)
                result = false;
            return result;
        }
    }
}
