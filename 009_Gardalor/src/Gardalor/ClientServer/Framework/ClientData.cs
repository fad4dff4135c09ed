using System.Net;

namespace Gardalor.ClientServer
{
    /// <summary>Who sent the request being processed.</summary>
    public class ClientData
    {
        public ClientData(IPEndPoint remoteEndPoint)
        {
            RemoteEndPoint = remoteEndPoint;
        }

        public IPEndPoint RemoteEndPoint { get; private set; }

        /// <summary>The client's IP address.</summary>
        public IPAddress ClientIp
        {
            get { return RemoteEndPoint == null ? IPAddress.None : RemoteEndPoint.Address; }
        }

        /// <summary>The client's IP address as text.</summary>
        public string ClientAddress
        {
            get { return ClientIp.ToString(); }
        }

        /// <summary>The client's host name as DNS gives it, else its address.</summary>
        public string ClientHostName
        {
            get
            {
                try
                {
                    return Dns.GetHostEntry(ClientIp).HostName;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    return ClientAddress;
                }
            }
        }
    }
}
