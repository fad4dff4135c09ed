/*
 * Shares one RtspSource between every session whose parameters it suits, and tracks which sessions
 * use which source. A session comes from CreateSession. OpenSessionStream authorizes it and finds
 * or creates a matching source, then registers the session with it. WriteBatch later finds that
 * source again from the MediaSource it returned. A source is disposed when its last session is
 * disposed or when it raises SourceChanged, which also disposes its sessions. All map access
 * happens under one lock, while waits for the first frame run outside it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor;

internal class RtspSourceStorage : IDisposable, ICredentialSessionFactory, ILastLoginProvider, ISessionFactory
{
    private readonly int _timeoutMs;

    private readonly IChannelAccessController _rtspServerConfigsProvider;

    private readonly ArchiveFramesReceiverFactory _archiveFramesReceiverFabric;

    private readonly FrameDecodingService _frameDecodingService;

    private bool _isDisposed;

    /// <summary>
    /// Each source maps to the sessions using it; OnStorageNeedToDispose removes an entry once its
    /// list becomes empty.
    /// </summary>
    private readonly Dictionary<RtspSource, List<IRequestSession>> _dictionarySource = new Dictionary<RtspSource, List<IRequestSession>>();

    private readonly object _lockObj = new object();
    public RtspSourceStorage(int timeoutMs, IChannelAccessController rtspServerConfigsProvider, ArchiveFramesReceiverFactory archiveFramesReceiverFabric, FrameDecodingService frameDecodingService)
    {
        if (rtspServerConfigsProvider == null)
        {
            throw new ArgumentNullException("rtspServerConfigsProvider");
        }

        if (archiveFramesReceiverFabric == null)
        {
            throw new ArgumentNullException("archiveFramesReceiverFabric");
        }

        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }

        _timeoutMs = timeoutMs;
        _rtspServerConfigsProvider = rtspServerConfigsProvider;
        _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
        _frameDecodingService = frameDecodingService;
    }

    /// <summary>
    /// Safe to call more than once thanks to the flag. Handlers are detached before each source is
    /// disposed, so a SourceChanged raised during disposal does not reach OnChannelRemoved. Errors
    /// are logged, not rethrown.
    /// </summary>
    public void Dispose()
    {
        try
        {
            lock (_lockObj)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
                foreach (RtspSource source in _dictionarySource.Keys.ToList())
                {
                    source.SourceChanged -= OnChannelRemoved;
                    source.Dispose();
                }

                _dictionarySource.Clear();
            }
        }
        catch (Exception e)
        {
            RtspLog.WriteExceptionInfo(e, "Rtsp(890)");
        }
    }

    /// <summary>
    /// Only looks up an existing matching source and never creates one, so it returns null when
    /// authorization fails or nothing is streaming those parameters.
    /// </summary>
    public DateTime? GetLastLogin(string parameters, AuthInfo connectionInfo)
    {
        RtspSource source;
        lock (_lockObj)
        {
            EnsureClassNotDisposed();
            RtspParams rtspParams;
            if (!RtspRequestAuthorizer.TryAuthorize(parameters, _rtspServerConfigsProvider, connectionInfo, out rtspParams))
            {
                return null;
            }

            source = _dictionarySource.Keys.FirstOrDefault(f => f.IsSuitableFor(rtspParams));
            if (source == null)
            {
                return null;
            }
        }

        // The wait runs outside the lock so a slow source, up to _timeoutMs, does not block other
        // sessions.
        source.WaitForFrame(_timeoutMs);
        return source.LastFrameTime;
    }

    /// <summary>
    /// The provider's Disposed event drives source cleanup through OnStorageNeedToDispose.
    /// </summary>
    IRequestSession ISessionFactory.CreateSession()
    {
        lock (_lockObj)
        {
            var provider = new MediaSourcesProvider(this);
            provider.Disposed += OnStorageNeedToDispose;
            return provider;
        }
    }

    /// <summary>
    /// Returns null when authorization fails. Otherwise an existing source is reused or a new one
    /// is created. The Contains check keeps a session from being listed twice when it opens the
    /// same stream again. The returned StreamState is the object WriteBatch later matches by
    /// reference.
    /// </summary>
    MediaSource ICredentialSessionFactory.OpenSessionStream(IRequestSession session, string parameters, IBytesMemoryManager bytesMemoryManager, AuthInfo connectionInfo)
    {
        RtspSource source;
        lock (_lockObj)
        {
            EnsureClassNotDisposed();
            RtspParams rtspParams;
            if (!RtspRequestAuthorizer.TryAuthorize(parameters, _rtspServerConfigsProvider, connectionInfo, out rtspParams))
            {
                return null;
            }

            source = _dictionarySource.Keys.FirstOrDefault(f => f.IsSuitableFor(rtspParams));
            if (source == null)
            {
                source = new RtspSource(rtspParams, _rtspServerConfigsProvider, bytesMemoryManager, _archiveFramesReceiverFabric,
                    _frameDecodingService, _timeoutMs);
                source.SourceChanged += OnChannelRemoved;
                _dictionarySource.Add(source, new List<IRequestSession>());
            }

            var sessions = _dictionarySource[source];
            if (!sessions.Contains(session))
            {
                sessions.Add(session);
            }
        }

        source.WaitForFrame(_timeoutMs);
        return source.StreamState;
    }

    IByteStreamReader ICredentialSessionFactory.WriteBatch(IRequestSession session, MediaSource mediaSource, ReadOnlyCollection<RtpTrackInfo> refElems, IBytesMemoryManager bytesMemoryManager)
    {
        lock (_lockObj)
        {
            EnsureClassNotDisposed();
            // Matching is by reference, so only the exact StreamState returned from
            // OpenSessionStream finds its source.
            RtspSource source = _dictionarySource.Keys.FirstOrDefault(f => ReferenceEquals(f.StreamState, mediaSource));
            if (source == null)
            {
                // This also happens once the source has already been removed by session or channel
                // cleanup.
                throw new ArgumentOutOfRangeException("mediaSourceInfo");
            }

            return source.CreateConnection(refElems, bytesMemoryManager);
        }
    }

    /// <summary>
    /// Drops the session from every source's list and disposes any source left with no sessions.
    /// The entries are copied first because removing from the dictionary while enumerating it would
    /// throw.
    /// </summary>
    private void OnStorageNeedToDispose(IRequestSession session)
    {
        lock (_lockObj)
        {
            EnsureClassNotDisposed();
            foreach (KeyValuePair<RtspSource, List<IRequestSession>> entry in _dictionarySource
                         .ToList())
            {
                entry.Value.RemoveAll(o => ReferenceEquals(o, session));
                if (entry.Value.Count == 0)
                {
                    _dictionarySource.Remove(entry.Key);
                    entry.Key.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Raised by a source through SourceChanged. If disposing a session raises its Disposed event,
    /// OnStorageNeedToDispose runs on the same thread under the re-entrant lock and edits this
    /// list, so a copy is iterated. The source is disposed even when it was no longer in the map.
    /// </summary>
    private void OnChannelRemoved(RtspSource source)
    {
        lock (_lockObj)
        {
            List<IRequestSession> sessions;
            if (_dictionarySource.TryGetValue(source, out sessions))
            {
                foreach (IRequestSession session in sessions.ToList())
                {
                    session.Dispose();
                }

                sessions.Clear();
                _dictionarySource.Remove(source);
            }

            source.Dispose();
        }
    }

    /// <summary>
    /// Called first inside the lock by each public entry point except CreateSession.
    /// </summary>
    private void EnsureClassNotDisposed()
    {
        if (_isDisposed)
        {
            throw new ObjectDisposedException("Rtsp->Source Storage");
        }
    }
}
