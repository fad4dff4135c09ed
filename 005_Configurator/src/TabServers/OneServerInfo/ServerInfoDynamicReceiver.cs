/*
 * Supplies ServerInfo snapshots for a fixed set of servers to the dynamic data collector: Sources
 * lists the server IDs, and ReceiveData requests the info from the server with a given ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;

namespace Configurator.TabServers.OneServerInfo
{
    class ServerInfoDynamicReceiver : IDynamicDataReceiver<ServerInfo>
    {
        private readonly IEnumerable<SecServer> _servers;

        List<Guid> IDynamicDataReceiver<ServerInfo>.Sources
        {
            get
            {
                // A new list is built on each read, so it reflects the current contents of the
                // servers sequence.
                return _servers.Select(server => server.Id).ToList();
            }
        }

        public ServerInfoDynamicReceiver(IEnumerable<SecServer> servers)
        {
            _servers = servers;
        }

        /// <summary>
        /// Throws GardalorException when no server has the ID. Otherwise it sends a
        /// ServerInfoRequest to the server's URL and returns null if the reply is not a ServerInfo.
        /// </summary>
        public ServerInfo ReceiveData(Guid sourceId)
        {
            SecServer server = _servers
                .FirstOrDefault(secServer => secServer.Id == sourceId);
            if (server == null)
            {
                throw new GardalorException($"Source server with Id {sourceId} not exists for recieve serverInfo");                                    
            }

            var response = ServerRequestSender.Send(
                new ServerInfoRequest(server.GetServerUrl())) as ServerInfo;

            return response;            
        }
    }
}
