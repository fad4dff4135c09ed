using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.ClientServer.Rtsp.MediaSources;
using Gardalor.Util;

/// <summary>What an RTSP request (one client connection) is served with.</summary>
internal class RtspRequestParams
{
    public TcpNetClient NetClient { get; set; }

    /// <summary>The client's session with the media sources.</summary>
    public IRequestSession MediaSourceInfoProvider { get; set; }

    /// <summary>The text channels of the connections (RTSP over HTTP pairs its GET and POST connections by name).</summary>
    public IMessageChannelFactory TextMessagersProvider { get; set; }

    public IBytesMemoryManager BytesMemoryManager { get; set; }

    public AntifloodService Antiflood { get; set; }

    /// <summary>How many packed frames go to the client in one round between two looks at its messages.</summary>
    public int ReadSegmentsLimit { get; set; }
}

/// <summary>
/// The RTSP server: takes TCP connections on its port and serves each (RTSP, or RTSP tunnelled in HTTP) on its
/// own thread with its own session of the media sources.
/// </summary>
internal class RtspServer : IDisposable
{
    private const int ReadSegmentsLimit = 50;
    private readonly ISessionFactory _sessions;
    private readonly int _timeoutMs;
    private readonly TcpListener _listener;
    private readonly IBytesMemoryManager _memoryManager = MemoryManagerFactory.GetMemoryManager(64L * 1024 * 1024, 1024 * 1024);
    private readonly AntifloodService _antiflood = new AntifloodService();
    private readonly TextMessagersProvider _textMessagers;
    private readonly Dictionary<RtspRequestWorker, TcpClient> _workers = new Dictionary<RtspRequestWorker, TcpClient>();
    private volatile bool _disposed;

    public RtspServer(ISessionFactory sessions, int tcpPort, int timeoutMs)
    {
        if (sessions == null)
            throw new ArgumentNullException("sessions");
        _sessions = sessions;
        _timeoutMs = timeoutMs;
        _textMessagers = new TextMessagersProvider(timeoutMs);
        _listener = new TcpListener(IPAddress.Any, tcpPort);
        _listener.Start();
        ThreadUtils.StartThread(AcceptLoop, "Rtsp listener " + tcpPort);
    }

    /// <summary>The port the server listens on.</summary>
    public int Port
    {
        get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
    }

    /// <summary>Ends every client connection (the server goes on listening).</summary>
    public void Reset()
    {
        List<KeyValuePair<RtspRequestWorker, TcpClient>> workers;
        lock (_workers)
        {
            workers = _workers.ToList();
            _workers.Clear();
        }
        foreach (var pair in workers)
            Close(pair.Key, pair.Value);
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _listener.Stop();
        Reset();
        _sessions.Dispose();
    }

    private void AcceptLoop()
    {
        while (!_disposed)
        {
            TcpClient client;
            try
            {
                client = _listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            try
            {
                Serve(client);
            }
            catch (Exception ex)
            {
                RtspLog.WriteExceptionInfo(ex, "Rtsp server: connection");
                client.Close();
            }
        }
    }

    private void Serve(TcpClient client)
    {
        client.ReceiveTimeout = _timeoutMs;
        client.SendTimeout = _timeoutMs;
        client.NoDelay = true;
        var worker = new RtspRequestWorker(new RtspRequestParams
        {
            NetClient = new TcpNetClient(client),
            MediaSourceInfoProvider = _sessions.CreateSession(),
            TextMessagersProvider = _textMessagers,
            BytesMemoryManager = _memoryManager,
            Antiflood = _antiflood,
            ReadSegmentsLimit = ReadSegmentsLimit
        });
        lock (_workers)
            _workers.Add(worker, client);
        worker.RequestFinished += OnRequestFinished;
        worker.Start();
    }

    private void OnRequestFinished(RtspRequestWorker worker)
    {
        TcpClient client;
        lock (_workers)
        {
            if (!_workers.TryGetValue(worker, out client))
                return;
            _workers.Remove(worker);
        }
        Close(worker, client);
    }

    private static void Close(RtspRequestWorker worker, TcpClient client)
    {
        worker.Dispose();
        client.Close();
    }
}

/// <summary>
/// The text channels of the RTSP connections: a plain connection gets its own channel; RTSP in HTTP pairs the GET
/// connection (which the answers and the media go to) with the POST connections (whose requests come in) by the
/// session cookie.
/// </summary>
internal class TextMessagersProvider : IMessageChannelFactory
{
    private readonly int _timeoutMs;
    private readonly Dictionary<string, QueuedTextMessager> _named = new Dictionary<string, QueuedTextMessager>();

    public TextMessagersProvider(int timeoutMs)
    {
        _timeoutMs = timeoutMs;
    }

    public IMessageChannel CreateChannel(IBytesPool pool, IBytesMemoryManager memoryManager)
    {
        return new NetworkMessageChannel(pool, memoryManager);
    }

    public IMessageChannel CreateNamedChannel(IBytesPool pool, IBytesMemoryManager memoryManager, string name)
    {
        var requests = new QueuedTextMessager(name, _timeoutMs);
        lock (_named)
        {
            QueuedTextMessager old;
            if (_named.TryGetValue(name, out old))
                old.Dispose();
            _named[name] = requests;
        }
        var channel = new NetClientMessageChannel(pool, memoryManager, requests, name);
        channel.Disposing += c =>
        {
            lock (_named)
            {
                QueuedTextMessager current;
                if (_named.TryGetValue(name, out current) && ReferenceEquals(current, requests))
                    _named.Remove(name);
            }
            requests.Dispose();
        };
        return channel;
    }

    public IMessageChannel OpenNamedChannel(IBytesPool pool, IBytesMemoryManager memoryManager, string name)
    {
        QueuedTextMessager requests;
        lock (_named)
        {
            if (name == null || !_named.TryGetValue(name, out requests))
                throw new RtspException("Rtsp over HTTP: no GET connection with the session cookie " + name);
        }
        return new ReceiverMessageChannel(pool, memoryManager, requests, name);
    }
}

/// <summary>
/// A client's connection to a media source: the packed frames of the tracks that the client set up wait in a
/// queue (old video is dropped a group of pictures at a time when the client falls behind) and are read as
/// interleaved RTP ('$', channel, length, packet).
/// </summary>
internal class RtspClientSession : IByteStreamReader
{
    private const int WaitMs = 100;
    private readonly ReadOnlyCollection<RtpTrackInfo> _tracks;
    private readonly IBytesMemoryManager _memoryManager;
    private readonly RtspMediaSource _source;
    private readonly RtpPackedFramesQueue _queue = new RtpPackedFramesQueue(100, 150);
    private Action<IByteStreamReader> _closed;
    private volatile bool _disposed;

    public RtspClientSession(ReadOnlyCollection<RtpTrackInfo> tracks, IBytesMemoryManager memoryManager, RtspMediaSource source)
    {
        _tracks = tracks;
        _memoryManager = memoryManager;
        _source = source;
        _source.AddRtpPacketBatchHandler(OnBatch);
    }

    public void SetClosedHandler(Action<IByteStreamReader> handler)
    {
        _closed = handler;
    }

    public ushort ReadUInt16(TrackDescriptor descriptor)
    {
        return ((IPayloadInfo)_source).GetFlags(descriptor);
    }

    public uint ReadUInt32(TrackDescriptor descriptor)
    {
        return ((IPayloadInfo)_source).GetHeaderSize();
    }

    /// <summary>The next packed frames (at most count, waiting a while for the first) as interleaved RTP.</summary>
    public ReferencedEnumerable<IReferencedBytes> ReadSegments(int count)
    {
        if (_disposed)
            throw new RtspDisposedException("Rtsp client session");
        var result = new ReferencedList<IReferencedBytes>();
        for (int i = 0; i < count; i++)
        {
            using (var frame = i == 0 ? _queue.Dequeue(WaitMs) : _queue.Dequeue(0))
            {
                if (frame == null)
                    break;
                var track = _tracks.FirstOrDefault(t => t.Track.SupportsFrameType(frame.FrameType));
                if (track == null)
                    continue;
                foreach (RtpPacket packet in frame.RtpPackets)
                {
                    using (var bytes = _memoryManager.CreateReferencedBytes(4 + packet.Size))
                    {
                        bytes[0] = (byte)'$';
                        bytes[1] = track.TrackId;
                        bytes[2] = (byte)(packet.Size >> 8);
                        bytes[3] = (byte)packet.Size;
                        packet.WriteTo(bytes.Buffer, bytes.Offset + 4);
                        result.Add(bytes);
                    }
                }
            }
        }
        return result;
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        _source.RemoveRtpPacketBatchHandler(OnBatch);
        _queue.Dispose();
        var closed = _closed;
        if (closed != null)
            closed(this);
    }

    private void OnBatch(RtpPackedFramesWrapper batch)
    {
        if (_disposed || !_tracks.Any(t => t.Track.SupportsFrameType(batch.FrameType)))
            return;
        _queue.Enqueue(batch.Clone());
    }
}

/// <summary>
/// The channels that Windows Media encoders take from the RTSP server without logging in; the encoders' feature
/// registers them. While any is registered the RTSP server asks for no login.
/// </summary>
internal static class WMEncodersHelper
{
    private static readonly HashSet<Guid> ChannelSettings = new HashSet<Guid>();

    public static void RegisterChannel(Guid channelId)
    {
        lock (ChannelSettings)
            ChannelSettings.Add(channelId);
    }

    public static bool IsAnyChannelSettingsExist()
    {
        lock (ChannelSettings)
            return ChannelSettings.Count > 0;
    }
}
