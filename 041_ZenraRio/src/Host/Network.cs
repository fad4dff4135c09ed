// The names under which the server host's files call the client-server library's ONVIF server: its authorizator
// (the server's, with the ONVIF user), its configuration and its group of service hosts.
global using OnvifService = OnvifAuthorizator;
global using RtspServer = OnvifServerConfig;
global using RtspServerHost = OnvifServiceHostGroup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.Upnp.Interfaces;

// The server's RTSP and multicast services as its files call them (missing from the repository, written from the
// callers): the RTSP server over the client-server library's RtspService, and the multicast listeners.

/// <summary>The source of the archive frames that the RTSP server plays (the server's archive writer).</summary>
public interface OnvifHost
{
    ArchiveFramesReceiverFactory GetArchiveFramesReceiverFactory();
}

/// <summary>The server's RTSP server (the client-server library's RtspService), started and disposed with the server.</summary>
public class EventBridge : IDisposable
{
    private readonly OnvifHost _host;
    private readonly FrameDecodingService _frameDecodingService;
    private readonly IAuthorizator _authorizator;
    private readonly IChannelsConfigReader _channelsConfigReader;
    private readonly bool _isMjpegAllowed;
    private readonly int _port;
    private readonly int _timeoutMs;
    private RtspService _service;

    public EventBridge(OnvifHost host, FrameDecodingService frameDecodingService, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader,
        bool isMjpegAllowed, int port, int timeoutMs)
    {
        _host = host;
        _frameDecodingService = frameDecodingService;
        _authorizator = authorizator;
        _channelsConfigReader = channelsConfigReader;
        _isMjpegAllowed = isMjpegAllowed;
        _port = port;
        _timeoutMs = timeoutMs;
    }

    public void Start()
    {
        _service = new RtspService(_host.GetArchiveFramesReceiverFactory(), _frameDecodingService, _authorizator, _channelsConfigReader, _isMjpegAllowed, _port, _timeoutMs);
    }

    public void Dispose()
    {
        _service?.Dispose();
        _service = null;
    }
}

namespace Gardalor.Upnp.Interfaces
{
    /// <summary>The machine's addresses that multicast listeners are opened on.</summary>
    public interface IMulticastNetworkInterfacesProvider
    {
        IReadOnlyCollection<IPAddress> GetAvailableUnicastAddresses();
    }
}

/// <summary>The IPv4 unicast addresses of the machine's working, multicast-capable network interfaces.</summary>
public class MulticastNetworkInterfacesProvider : IMulticastNetworkInterfacesProvider
{
    public IReadOnlyCollection<IPAddress> GetAvailableUnicastAddresses()
    {
        return NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.SupportsMulticast)
            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address)
            .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
            .ToList();
    }
}

/// <summary>A UDP listener on an address that answers the server's discovery with its port and description.</summary>
public class NetworkListener : IDisposable
{
    private readonly UdpClient _client;
    private readonly byte[] _answer;

    private NetworkListener(string address, int listenPort, int serverPort, string description, CancellationToken token)
    {
        _client = new UdpClient(new IPEndPoint(IPAddress.Parse(address), listenPort));
        _answer = System.Text.Encoding.UTF8.GetBytes(serverPort + " " + description);
        token.Register(Dispose);
        _client.BeginReceive(OnReceive, null);
    }

    public static NetworkListener Create(string address, int listenPort, int serverPort, string description, CancellationToken token) =>
        new NetworkListener(address, listenPort, serverPort, description, token);

    private void OnReceive(IAsyncResult result)
    {
        try
        {
            IPEndPoint from = null;
            _client.EndReceive(result, ref from);
            _client.Send(_answer, _answer.Length, from);
            _client.BeginReceive(OnReceive, null);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SocketException e)
        {
            Logger.LogException(e, "Multicast listener");
        }
    }

    public void Dispose() => _client.Close();
}
