/*
 * Wraps one RtspMediaSource so that several RTSP clients can share it. IsSuitableFor decides
 * whether a new request may join the existing stream, and CreateConnection adds a client session
 * bound to the media source. Dispose tears down the media source and every open session. The media
 * source's SessionEnded is forwarded as SourceChanged, and _syncRoot guards the connection list
 * and the disposed flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;

class RtspSource : IDisposable
{
    private readonly IChannelAccessController _configsProvider;
    private bool _isDisposed = false;
    private readonly RtspMediaSource _mediaSource;
    public event Action<RtspSource> SourceChanged;
    public MediaSource StreamState { get { return _mediaSource.Session; } }
    /// <summary>
    /// Client sessions that are still open; each one removes itself through RemoveConnection when
    /// its closed handler fires.
    /// </summary>
    private readonly List<IByteStreamReader> _connections = new List<IByteStreamReader>();
    private readonly object _syncRoot = new object();

    public RtspSource(RtspParams rtspQueryParams, IChannelAccessController rtspServerConfigsProvider, IBytesMemoryManager bytesMemoryManager, 
        ArchiveFramesReceiverFactory archiveFramesReceiverFabric, FrameDecodingService frameDecodingService, int connectNumberInTheSession)
    {
        if (rtspQueryParams == null) throw new ArgumentNullException("rtspQueryParams");
        if (rtspServerConfigsProvider == null) throw new ArgumentNullException("rtspServerConfigsProvider");
        if (bytesMemoryManager == null) throw new ArgumentNullException("bytesMemoryManager");
        if (archiveFramesReceiverFabric == null) throw new ArgumentNullException("archiveFramesReceiverFabric");
        if (frameDecodingService == null) throw new ArgumentNullException("frameDecodingService");

        _configsProvider = rtspServerConfigsProvider;
        _mediaSource = new RtspMediaSource(rtspQueryParams, rtspServerConfigsProvider, bytesMemoryManager,
            archiveFramesReceiverFabric, frameDecodingService, connectNumberInTheSession);
        _mediaSource.SessionEnded += OnSessionEnded;
    }

    public DateTime? LastFrameTime { get { return _mediaSource.LastFrameTime; } }

    /// <summary>
    /// Runs only once, because later calls return at the flag. Errors are logged, not thrown.
    /// </summary>
    public void Dispose()
    {
        try
        {
            lock (_syncRoot)
            {
                if (_isDisposed) return;
                _isDisposed = true;
                // Unsubscribing first stops a session end during teardown from raising
                // SourceChanged.
                _mediaSource.SessionEnded -= OnSessionEnded;

                _mediaSource.Dispose();
                SourceChanged = null;

                // Iterates over a snapshot because a session's closed handler may call
                // RemoveConnection, which re-enters the same lock on this thread and edits the
                // list.
                foreach (var sourceConnection in _connections.ToList()) sourceConnection.Dispose();
                _connections.Clear();
            }
        }
        catch (Exception ex)
        {
            RtspLog.WriteExceptionInfo(ex, "RtspSource->Dispose");
        }
    }

    /// <summary>
    /// A request fits only if its channel resolves to the channel and stream type already being
    /// served. Archive requests must then also match speed, start time, direction and, where
    /// relevant, sound. Live requests need only matching sound on sound-enabled channels. Any
    /// exception counts as unsuitable.
    /// </summary>
    public bool IsSuitableFor(RtspParams readParams)
    {
        try
        {
            var secObj = RtspRequestAuthorizer.FindChannel(readParams, _configsProvider);
            if (secObj == null) return false;

            var currentParams = _mediaSource.Session;
            if (!IsSameChannelAndStream(currentParams, readParams, secObj)) return false;

            lock (_syncRoot)
            {
                if (currentParams.IsArchive || readParams.IsArchiveMode)
                    return IsArchiveParamsCompatible(currentParams, readParams, secObj);
                return IsRealTimeParamsCompatible(currentParams, readParams, secObj);
            }
        }
        catch (Exception ex)
        { RtspLog.WriteExceptionInfo(ex, "RtspSource9"); return false; }
    }

    public bool WaitForFrame(int secChannelNum)
    {
        return _mediaSource.WaitForFrame(secChannelNum);
    }

    public IByteStreamReader CreateConnection(ReadOnlyCollection<RtpTrackInfo> nullableDataParamsMixes, IBytesMemoryManager bytesMemoryManager)
    {
        lock (_syncRoot)
        {
            // Throws RtspDisposedException once Dispose has run, so no session is added to a
            // torn-down source.
            EnsureRtspSourceActive();
            var res = new RtspClientSession(nullableDataParamsMixes, bytesMemoryManager, _mediaSource);
            res.SetClosedHandler(RemoveConnection);
            _connections.Add(res);
            return res;
        }
    }

    private static bool IsArchiveParamsCompatible(RtspStreamState currentParams, RtspParams readParams, IChannelDescription secObj)
    {
        if (!readParams.IsArchiveMode) return false;
        if (currentParams.IsStalled) return false;
        if (secObj.IsSoundOn && secObj.IsSoundRecOn && currentParams.IsSoundOn != readParams.IsSoundOn) return false;
        // Speed is compared to FrameTimeDivider with a 0.001 tolerance, so 1.0 and 1.0005 match
        // but 1.0 and 1.01 do not.
        if (Math.Abs(currentParams.FrameTimeDivider - readParams.Speed) > 0.001 ||
            (currentParams.FirstFrameTime != readParams.StartTime) ||
            (currentParams.IsVideoEnabled != readParams.IsForward)) return false;

        // Each accepted join counts up. A request without sound is refused from the fourth join
        // on, so counts 1 to 3 pass; a request with sound is refused from the fifth. The source is
        // then marked stalled, and every later archive request is refused too.
        currentParams.SkippedFrameCount++;
        if (!readParams.IsSoundOn && currentParams.SkippedFrameCount > 3)
        {
            currentParams.IsStalled = true;
            return false;
        }

        if (currentParams.SkippedFrameCount > 4)
        {
            currentParams.IsStalled = true;
            return false;
        }

        return true;
    }

    private static bool IsRealTimeParamsCompatible(RtspStreamState currentParams, RtspParams readParams, IChannelDescription secObj)
    {
        // Sound matters for live joining only when the channel has sound on.
        if (secObj.IsSoundOn && currentParams.IsSoundOn != readParams.IsSoundOn) return false;
        return true;
    }

    private static bool IsSameChannelAndStream(RtspStreamState currentParams, RtspParams readParams, IChannelDescription secObj)
    {
        if (currentParams == null) return false;
        if (currentParams.ChannelId != secObj.Id) return false;
        if (currentParams.StreamType != readParams.StreamType) return false;
        return true;
    }

    private void OnSessionEnded()
    {
        var handler = SourceChanged;
        if (handler != null) handler(this);
    }

    private void EnsureRtspSourceActive()
    {
        if (_isDisposed) throw new RtspDisposedException("RtspSource");
    }
    private void RemoveConnection(IByteStreamReader rtspSourceConnection)
    {
        lock (_syncRoot)
            _connections.Remove(rtspSourceConnection);
    }
}
