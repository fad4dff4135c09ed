using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer;

namespace Configurator.TabServers
{
    /// <summary>The network adapters of a server's machine, as the server tells them.</summary>
    internal interface IServerHardwareInfoProvider
    {
        List<NetworkAdapterInfo> GetNetworkAdapters();
    }

    /// <summary>Asks one server for its machine's network adapters and sets one of them.</summary>
    internal class ServerHardwareInfoProvider : IServerHardwareInfoProvider
    {
        private readonly string _serverUrl;
        private readonly AuthInfo _authInfo;

        public ServerHardwareInfoProvider(string serverUrl, AuthInfo authInfo)
        {
            _serverUrl = serverUrl;
            _authInfo = authInfo;
        }

        public List<NetworkAdapterInfo> GetNetworkAdapters()
        {
            return ServerRequestSender.Send(new GetNetworkAdaptersRequest(_serverUrl, _authInfo)) as List<NetworkAdapterInfo>;
        }

        /// <summary>
        /// The machine's drives (List&lt;DriveHardware&gt;), after formatting the named one where asked; null when the
        /// server sent none (a failed format). The server keeps a long format alive with KeepAliveEvent.
        /// </summary>
        public object SetDriveHardwares(DriveHardwareRequest.SetDriveHardwaresAction action, string driveName)
        {
            var request = new DriveHardwareRequest(_serverUrl, _authInfo, action, driveName) { TimeoutMs = 60000 };
            using (var requestManager = new SrvRequestManager(request))
            {
                object answer;
                while ((answer = requestManager.Receive()) != null)
                {
                    if (answer is List<DriveHardware>)
                        return answer;
                }
            }
            return null;
        }

        /// <summary>The error of the request, or null when the server took the adapter's settings.</summary>
        public Exception ApplyNetworkAdapter(NetworkAdapterInfo adapterInfo)
        {
            return RequestSender.SendRequest(new SetNetworkAdapterRequest(_serverUrl, _authInfo, adapterInfo));
        }
    }
}
