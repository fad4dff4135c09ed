/*
 * Holds the displayed state of one server: its self-diagnostics issues, a running-state status
 * taken from the server's reported ServerInfo, and a status for its link to the configuration
 * storage. The constructor sets both statuses to Disconnect. Callers then run
 * UpdateServerOnOffStatus and UpdateServerStorageStatus, in either order. Each one overwrites only
 * its own property, so the two statuses never affect each other.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.SelfDiagnostics;

namespace Configurator.TabServers.ListServers
{
    class FullServerState
    {
        /// <summary>
        /// Threshold in minutes. If the last recorded storage connection is this far or farther
        /// from the storage's current time, in either direction, the server counts as disconnected
        /// from storage.
        /// </summary>
        private const int TimeoutToSetServerIsDisconnectFromStorageMin = 1;
        
        public FullServerState(List<SelfDiagnosticsIssue> issues)
        {
            Issues = issues;
            ServerOnOffStatus = ServerOnOffStatus.Disconnect;
            ServerStorageStatus = ServerStorageStatus.Disconnect;
        }

        public List<SelfDiagnosticsIssue> Issues { get; set; }

        public ServerOnOffStatus ServerOnOffStatus { get; set; }
        public ServerStorageStatus ServerStorageStatus { get; set; }
        
        public void UpdateServerOnOffStatus(ServerInfo serverInfo)
        {
            // Reset first, so a null ServerInfo or an unlisted ServerState ends as Disconnect
            // instead of keeping a value from an earlier update.
            ServerOnOffStatus = ServerOnOffStatus.Disconnect;
            
            if(serverInfo == null)
                return;
            
            switch (serverInfo.ServerState)
            {
                case ServerStates.Started:
                    ServerOnOffStatus = ServerOnOffStatus.Connect;
                    break;

                case ServerStates.ArchiveFilesCorrupted:
                    ServerOnOffStatus = ServerOnOffStatus.ArchiveFilesCorrupted;
                    break;

                case ServerStates.ConfigError:
                    ServerOnOffStatus = ServerOnOffStatus.IncorrectConfig;
                    break;

                case ServerStates.LicenseError:
                    ServerOnOffStatus = ServerOnOffStatus.LicenceError;
                    break;
                
                // Any other ServerState keeps the Disconnect set at the top of the method.
                default:
                    return;
            }
        }

        public void UpdateServerStorageStatus(
            Guid storageId, 
            TimedServersConnectionsInfo timedServersConnectionsInfo,
            List<Guid> wrongVersionedServers,
            Guid serverId)
        {
            // The checks run in priority order. A server whose id equals the storage id is Main
            // whatever its version or timing. A wrong-versioned server is NeedUpdate before
            // connection times are consulted. Missing timing info means Disconnect.
            if (storageId == serverId)
            {
                ServerStorageStatus = ServerStorageStatus.Main;
            } 
            else if (wrongVersionedServers.Contains(serverId))
            {
                ServerStorageStatus = ServerStorageStatus.NeedUpdate;
            }
            else if (timedServersConnectionsInfo == null)
            {
                ServerStorageStatus = ServerStorageStatus.Disconnect;
            }
            else
            {
                var connectionTimeMap = timedServersConnectionsInfo.ServerToLastConfigStorageConnectionTimeMap;
                var currentStorageTimeUtc = timedServersConnectionsInfo.CurrentStorageTimeUtc;
                
                if (connectionTimeMap != null && connectionTimeMap.ContainsKey(serverId))
                {
                    // Math.Abs makes clock skew in either direction count. Example: last
                    // connection 10:00:30 and storage time 10:01:10 gives 0.67 minutes, so
                    // Connect. A storage time of 10:01:30 gives 1.0 minutes, which reaches the
                    // threshold, so Disconnect.
                    double totalMinutes = Math.Abs((connectionTimeMap[serverId] - currentStorageTimeUtc).TotalMinutes);
                    ServerStorageStatus = totalMinutes >= TimeoutToSetServerIsDisconnectFromStorageMin ? 
                        ServerStorageStatus.Disconnect :
                        ServerStorageStatus.Connect;
                }
                else
                {
                    // A server that has no entry in the map, or a null map, is treated as never
                    // having connected.
                    ServerStorageStatus = ServerStorageStatus.Disconnect;
                }
            }
        }
    }
}
