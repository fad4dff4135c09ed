/*
 * Mirrors the members of System.Net.Sockets.TcpClient as a disposable interface, so code can take
 * clients from ITcpClientFactory instead of constructing a TcpClient itself.
 */
using Gardalor.RealTimeFrameProviding;
using System;
using System.Net.Sockets;

namespace Gardalor
{
    public interface ITcpClient : IDisposable
    {
        int Available { get; }
        Socket Client { get; set; }
        bool Connected { get; }
        bool ExclusiveAddressUse { get; }
        LingerOption LingerState { get; }
        bool NoDelay { get; set; }
        int ReceiveBufferSize { get; set; }
        int ReceiveTimeout { get; set; }
        int SendBufferSize { get; set; }
        int SendTimeout { get; set; }

        void Close();
        void Connect(string hostname, int port);
        NetworkStream GetStream();
    }
}
