using System;
using System.Net.Sockets;

namespace Gardalor.ClientServer
{
    /// <summary>A TCP connection to the server that a request is addressed to (the host and port of its ServerUrl); it throws when the server does not accept it.</summary>
    public class TcpSocket : IDisposable
    {
        private readonly TcpClient _client;

        public TcpSocket(ServerRequest request)
        {
            var uri = new Uri(request.ServerUrl);
            _client = new TcpClient();
            try
            {
                _client.Connect(uri.Host, uri.Port);
            }
            catch
            {
                _client.Close();
                throw;
            }
        }

        public void Dispose()
        {
            _client.Close();
        }
    }
}
