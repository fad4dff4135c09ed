/*
 * Probes a network port in one of four ways, chosen by protocol (TCP or UDP) and port type (Local
 * or Remote), and turns the outcome into a boolean. Local checks bind a socket to the port on the
 * wildcard address of the chosen family, so a port already held on the host makes the bind fail.
 * Remote checks open a client socket towards the device address given at construction. Each probe
 * sits in a using block, so its socket is released when the check ends. Any exception means
 * unavailable, and only non-socket exceptions are also passed on for reporting.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Gardalor.IpDevices.NetworkPorts;

namespace Configurator.TabCameras.NetworkPortsSetup.Model
{
    /// <summary>
    /// Проверяет свободен ли порт для internet-соединения
    /// </summary>
    internal class NetworkPortAvailableChecker : INetworkPortAvailabilityChecker
    {
        /// <summary>
        /// Host name or IP text used by the remote checks; it is never null after construction.
        /// </summary>
        private readonly string _deviceAddress;
        private readonly AddressFamily _addressFamily;
        private readonly IPAddress _localAddress;

        // Таймаут на проверку порта
        private const int PortCheckingTimeout = 3000; // мсек

        public NetworkPortAvailableChecker(string deviceAddress, bool isIPv6)
        {
            if (deviceAddress == null)
                throw new ArgumentNullException(nameof(deviceAddress));

            _deviceAddress = deviceAddress;
            // One flag sets both the socket family and the wildcard bind address, so remote probes
            // and local binds always use the same IP version.
            _addressFamily = isIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
            _localAddress = isIPv6 ? IPAddress.IPv6Any : IPAddress.Any;
        }

        /// <summary>
        /// Проверить доступность порта
        /// </summary>
        /// <param name="portDescription">порт для проверки</param>
        /// <returns>true - если порт свободен, иначе false</returns>
        public async Task<bool> CheckNetworkPortAvailibilityAsync(NetworkPortDescription portDescription)
        {
            if (portDescription == null)
                throw new ArgumentNullException(nameof(portDescription));
            
            // Stays true when no probe throws. This includes a protocol other than TCP or UDP, or
            // a port type other than Local or Remote, since then no probe runs.
            bool isAvailable = true;

            try
            {
                if (portDescription.ProtocolType == ProtocolType.Tcp)
                {
                    if (portDescription.PortType == NetworkPortType.Local)
                    {
                        CheckTcpLocalPort(portDescription);
                    }
                    else if (portDescription.PortType == NetworkPortType.Remote)
                    {
                        await CheckTcpRemotePortAsync(portDescription);
                    }
                }
                else if (portDescription.ProtocolType == ProtocolType.Udp)
                {
                    if (portDescription.PortType == NetworkPortType.Local)
                    {
                        CheckUdpLocalPort(portDescription);
                    }
                    else if (portDescription.PortType == NetworkPortType.Remote)
                    {
                        CheckUdpRemotePort(portDescription);
                    }
                }
            }
            catch (Exception e)
            {
                isAvailable = false;

                // A SocketException is the expected sign of a busy or unreachable port. Only other
                // failures reach the exception helper, with a message naming protocol, type and
                // port number.
                if (!(e is SocketException))
                {
                    var mess = $"Ошибка при тестировании порта: {portDescription.ProtocolType} {portDescription.PortType} {portDescription.PortValue}";
                    ExceptionHelper.ProcessExceptionChain(e, mess);
                }
            }

            return isAvailable;
        }

        private async Task CheckTcpRemotePortAsync(NetworkPortDescription portDescription)
        {
            using (var tcpClient = new TcpClient(_addressFamily))
            {
                tcpClient.ReceiveTimeout = PortCheckingTimeout;
                tcpClient.SendTimeout = PortCheckingTimeout;
                    
                // Completes only when the device accepts the connection; a refusal surfaces as an
                // exception caught by the caller.
                await tcpClient.ConnectAsync(_deviceAddress, portDescription.PortValue);
            }
        }

        private void CheckTcpLocalPort(NetworkPortDescription portDescription)
        {
            // Passing a local endpoint to the TcpClient constructor binds the socket at once. A
            // port in use therefore throws here, and the body has nothing left to do.
            using (var tcpClient = new TcpClient(new IPEndPoint(_localAddress, portDescription.PortValue)))
            {
                return;
            }
        }

        private void CheckUdpRemotePort(NetworkPortDescription portDescription)
        {
            using (var udpClient = new UdpClient(_addressFamily))
            {
                udpClient.Client.ReceiveTimeout = PortCheckingTimeout;
                udpClient.Client.SendTimeout = PortCheckingTimeout;

                // For UDP, Connect only fixes the socket's default remote endpoint; any error it
                // raises is counted as unavailable by the caller.
                udpClient.Connect(_deviceAddress, portDescription.PortValue);
            }
        }

        private void CheckUdpLocalPort(NetworkPortDescription portDescription)
        {
            using (var udpClient = new UdpClient(_addressFamily))
            {
                udpClient.Client.ReceiveTimeout = PortCheckingTimeout;
                udpClient.Client.SendTimeout = PortCheckingTimeout;

                udpClient.Client.Bind(new IPEndPoint(_localAddress, portDescription.PortValue));
            }
        }
    }
}
