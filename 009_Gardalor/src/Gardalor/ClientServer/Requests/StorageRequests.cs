using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer
{
    /// <summary>A request that makes the server do something (its processor answers with no object, or an error).</summary>
    [Serializable]
    public abstract class CommandRequest : ServerRequest
    {
        protected CommandRequest(string serverUrl, Guid channelId, AuthInfo authInfo)
            : base(serverUrl, channelId, authInfo)
        {
        }
    }

    /// <summary>A request that the server answers with one object.</summary>
    [Serializable]
    public abstract class SingleObjectRequest : ServerRequest
    {
        protected SingleObjectRequest(string serverUrl, Guid channelId, AuthInfo authInfo)
            : base(serverUrl, channelId, authInfo)
        {
        }
    }
}

namespace Gardalor.ClientServer.RemoteClientControl
{
    /// <summary>
    /// The client programs connected to the servers of a system, as each server last reported them to the config
    /// storage: the report (JSON) by server.
    /// </summary>
    [Serializable]
    public class SystemRemoteClientsInfo
    {
        public SystemRemoteClientsInfo(Dictionary<Guid, string> clientsInfoByServer)
        {
            ClientsInfoByServer = clientsInfoByServer;
        }

        public Dictionary<Guid, string> ClientsInfoByServer { get; private set; }
    }
}
