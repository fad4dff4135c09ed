using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;

namespace GorizontStatusApp.ClientServer
{
    /// <summary>Where the server of this machine answers.</summary>
    public class ConnectionParameters
    {
        public ConnectionParameters(string serverIp, int serverPort)
        {
            ServerIp = serverIp;
            ServerPort = serverPort;
        }

        public string ServerIp { get; private set; }

        public int ServerPort { get; private set; }

        public string ServerUrl
        {
            get { return EndpointFactory.MakeEndpoint(ServerIp, ServerPort); }
        }
    }

    public static class ConnectionParametersFactory
    {
        /// <summary>The server of this machine at the port of its configuration; null when that cannot be read.</summary>
        public static ConnectionParameters TryGetConnectionParameters(ISingleServerConfigReader singleServerConfigReader)
        {
            try
            {
                return new ConnectionParameters("127.0.0.1", singleServerConfigReader.GetServerPort());
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Server connection parameters");
                return null;
            }
        }
    }

    /// <summary>Asks the server of this machine for its information (ServerInfoRequest).</summary>
    public class GorizontStatusServiceClient
    {
        private readonly ConnectionParameters _connectionParameters;

        private GorizontStatusServiceClient(ConnectionParameters connectionParameters)
        {
            _connectionParameters = connectionParameters;
        }

        public static GorizontStatusServiceClient Create(ConnectionParameters connectionParameters, ISingleServerConfigReader singleServerConfigReader)
        {
            return new GorizontStatusServiceClient(connectionParameters);
        }

        public ServerInfo GetServerInfo()
        {
            return RequestExecutor.ExecuteSync(new ServerInfoRequest(_connectionParameters.ServerUrl)) as ServerInfo;
        }
    }
}
