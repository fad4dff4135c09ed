// Stand-in for the link part of the Orion COM bridge library (Gardalor.OrionCOMBridge): the bridge program's UDP link
// to Orion. Connect binds a local port and aims at Orion's address ("host:port"); datagrams from Orion are handed to
// OnEventReceivedHandler on the link's receive thread; a broken link (Orion's port closed) calls OnDisconnectedHandler.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Gardalor.OrionCOMPacket;

namespace Gardalor.OrionCOMBridge
{
    public class OrionBridge
    {
        private readonly object _sync = new object();
        private UdpClient _client;
        private Thread _receiver;

        /// <summary>The program's link to Orion.</summary>
        public static OrionBridge Instance { get; set; }

        public Action OnDisconnectedHandler { get; set; }

        public Action<OrionDatagram> OnEventReceivedHandler { get; set; }

        /// <summary>The address that the program tells Orion as its own.</summary>
        public IPAddress OwnIPAddress { get; set; }

        public bool IsConnected
        {
            get { lock (_sync) return _client != null; }
        }

        /// <summary>Aims the link at Orion ("host:port"); false when the address does not resolve or no port can be had.</summary>
        public bool Connect(string orionServerUrl)
        {
            try
            {
                var parts = (orionServerUrl ?? string.Empty).Split(':');
                var host = Dns.GetHostAddresses(parts[0]);
                var orion = new IPEndPoint(Array.Find(host, a => a.AddressFamily == AddressFamily.InterNetwork) ?? host[0],
                    parts.Length > 1 ? int.Parse(parts[1]) : 0);
                var client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
                client.Connect(orion);
                lock (_sync)
                {
                    _client = client;
                    _receiver = new Thread(() => Receive(client)) { IsBackground = true, Name = "Orion bridge" };
                    _receiver.Start();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Send(OrionDatagram datagram)
        {
            UdpClient client;
            lock (_sync)
                client = _client;
            if (client == null)
                return;
            var bytes = datagram.ToBytes();
            client.Send(bytes, bytes.Length);
        }

        public void Disconnect()
        {
            UdpClient client;
            lock (_sync)
            {
                client = _client;
                _client = null;
            }
            if (client != null)
                client.Close();
        }

        private void Receive(UdpClient client)
        {
            while (true)
            {
                byte[] data;
                IPEndPoint from = null;
                try
                {
                    data = client.Receive(ref from);
                }
                catch (SocketException)
                {
                    bool wasConnected;
                    lock (_sync)
                        wasConnected = _client == client;
                    Disconnect();
                    var handler = OnDisconnectedHandler;
                    if (wasConnected && handler != null)
                        handler();
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                OrionDatagram datagram;
                try
                {
                    datagram = OrionDatagram.FromBytes(data, from.Address);
                }
                catch (System.IO.InvalidDataException)
                {
                    continue;
                }
                var received = OnEventReceivedHandler;
                if (received != null)
                    received(datagram);
            }
        }
    }
}
