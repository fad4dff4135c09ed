using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The main server's archive as the request processors read it: media readers of the channels, what it holds,
/// the special events, the write statistics. The server's archive implements it (and IArchiveBounds) and hands
/// it to ServerContext.Archive at start.
/// </summary>
public abstract class ArchiveReader
{
    /// <summary>A reader of the channel's medium in the archive, or null when the archive has none.</summary>
    public abstract IMediaReader<MediaQuery> CreateMediaReader(MediaQuery query);

    /// <summary>What the archive holds for the channels of the type; false when it can't tell.</summary>
    public abstract bool TryGetServerInfo(bool includeDatabase, ArchiveChannelType archiveChannelType, out ArchiveServerInfo info);

    /// <summary>The special events that the options select; their number.</summary>
    public abstract int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events);

    /// <summary>The server's clock, in UTC.</summary>
    public abstract DateTime GetServerTime();

    public abstract IChannelsStructureReader GetChannelsStructureReader();

    public abstract DateTime? GetServerLastDatabaseWriteTime();

    public abstract long GetTotalArchiveSizeInMb();

    public abstract double GetArchiveWriteBytesPerSecond();

    public abstract double GetArchiveWriteVideoFramesPerSecond();

    public abstract double GetArchiveWriteSoundFramesPerSecond();

    public abstract bool GetIsErrorInFramesSaving();

    public abstract bool GetIsErrorInDbSaving();

    public abstract bool GetIsErrorInAllDrivesCorrupted();

    public abstract ArchiveTypes GetArchiveWritingDriveTypes();
}

/// <summary>Where the server's archive ends.</summary>
public interface IArchiveBounds
{
    /// <summary>Whether the developer tools (placeholder fragments up to the last frame) are on.</summary>
    bool IsDevToolsEnabled();

    DateTime GetLastFrameTimeUtc();
}

/// <summary>How the channels are recorded.</summary>
public interface IChannelsStructureReader
{
    /// <summary>The rate the channel's medium is recorded at, in bytes per second.</summary>
    double GetIntervalBps(Guid channelId, Gardalor.NewArchive.MediaTypes mediaType);
}

/// <summary>Which medium of which channel of which archive is read.</summary>
public class MediaQuery
{
    public MediaQuery(ArchiveTypes archiveType, Gardalor.NewArchive.MediaTypes mediaType, Guid channelId)
    {
        ArchiveType = archiveType;
        MediaType = mediaType;
        ChannelId = channelId;
    }

    public ArchiveTypes ArchiveType { get; private set; }

    public Gardalor.NewArchive.MediaTypes MediaType { get; private set; }

    public Guid ChannelId { get; private set; }
}

/// <summary>The recorded fragments of the server's archive.</summary>
public static class ArchiveFragments
{
    /// <summary>The fragments of the channel's video that meet the interval, at most maxObjectsNum; empty without an archive.</summary>
    public static VideoFragment[] GetFragments(Guid channelId, DateTime fromTime, DateTime toTime, int maxObjectsNum, ArchiveTypes archiveType)
    {
        var archive = ServerContext.GetArchiveStatistics();
        if (archive == null)
            return new VideoFragment[0];
        using (var reader = archive.CreateMediaReader(new MediaQuery(archiveType, Gardalor.NewArchive.MediaTypes.Main, channelId)))
        {
            if (reader == null)
                return new VideoFragment[0];
            return reader.FindFragments(fromTime, toTime, maxObjectsNum)
                .Select(f => new VideoFragment(channelId, new FrameLink(channelId, f.FromTimeUtc, null), new FrameLink(channelId, f.ToTimeUtc, null)))
                .ToArray();
        }
    }
}

/// <summary>The server's archive as a source of frames: media readers of one archive type.</summary>
public class ArchiveFramesSource2
{
    private readonly ArchiveReader _archive;

    public ArchiveFramesSource2(ArchiveReader archive)
    {
        _archive = archive;
    }

    /// <summary>A reading strategy over the archive of the type for an archive receiver.</summary>
    public IArchiveStreamReadingStrategy CreateStrategy(ArchiveTypes archiveType)
    {
        return new MediaReaderStrategy(_archive, archiveType);
    }

    private class MediaReaderStrategy : IArchiveStreamReadingStrategy
    {
        private readonly ArchiveReader _archive;
        private readonly ArchiveTypes _archiveType;
        private readonly Dictionary<Gardalor.NewArchive.MediaTypes, IMediaReader<MediaQuery>> _readers = new Dictionary<Gardalor.NewArchive.MediaTypes, IMediaReader<MediaQuery>>();

        public MediaReaderStrategy(ArchiveReader archive, ArchiveTypes archiveType)
        {
            _archive = archive;
            _archiveType = archiveType;
        }

        public bool Seek(Guid channelId, Gardalor.NewArchive.MediaTypes mediaType, DateTime timeUtc, SearchTypes searchType)
        {
            IMediaReader<MediaQuery> reader;
            if (!_readers.TryGetValue(mediaType, out reader))
            {
                reader = _archive == null ? null : _archive.CreateMediaReader(new MediaQuery(_archiveType, mediaType, channelId));
                if (reader == null)
                    return false;
                _readers[mediaType] = reader;
            }
            return reader.Seek(timeUtc, searchType);
        }

        public FrameRef Read(Gardalor.NewArchive.MediaTypes mediaType, bool forward)
        {
            IMediaReader<MediaQuery> reader;
            return _readers.TryGetValue(mediaType, out reader) ? reader.ReadFrame(forward) : null;
        }

        public void Dispose()
        {
            foreach (var reader in _readers.Values)
                reader.Dispose();
            _readers.Clear();
        }
    }
}

/// <summary>
/// Makes the readers of the server's own archive (ServerContext.Archive): frames receivers, fragment lists and
/// the channels' archive start.
/// </summary>
public class ArchiveFramesReceiverFactory : IArchiveFramesReceiverFabricS, IService
{
    public IArchiveFramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, IArchiveFramesDistributor framesDistributor,
        int maxBufferedVideoFrames, User user = null, string forceServerUrl = null)
    {
        var source = new ArchiveFramesSource2(ServerContext.GetArchiveStatistics());
        return new ArchiveFramesReceiver(receiverParams, framesDistributor, maxBufferedVideoFrames,
            source.CreateStrategy(ArchiveTypes.Main), ArchiveChannelType.Default);
    }

    public IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo)
    {
        return new FragmentsReceiver();
    }

    /// <summary>The start of the channel's first recorded fragment; DateTime.MinValue when it has none.</summary>
    public DateTime GetArchiveActualStartTime(Guid channelId, AuthInfo authInfo)
    {
        var first = ArchiveFragments.GetFragments(channelId, DateTime.MinValue, DateTime.MaxValue, 1, ArchiveTypes.Main).FirstOrDefault();
        return first == null ? DateTime.MinValue : first.begLink.timestmp;
    }

    private class FragmentsReceiver : IFragmentsReceiver
    {
        public List<VideoFragment> GetOriginalFragments(Guid srcId, DateTime fromTime, DateTime toTime, int maxObjectsNum, AuthInfo authInfo)
        {
            return ArchiveFragments.GetFragments(srcId, fromTime, toTime, maxObjectsNum, ArchiveTypes.Main).ToList();
        }
    }
}

/// <summary>
/// Reads a channel's archive for a binary client into its answer queue (frames, then the end mark), holding the
/// reading back while the client has not taken maxBufferedVideoFrames video frames.
/// </summary>
public class ArchiveFramesReader : IArchiveFramesDistributor
{
    private readonly DataQueue<object> _queue;
    private readonly int _maxBufferedVideoFrames;
    private readonly IArchiveFramesReceiver _receiver;
    private volatile bool _stopped;

    public ArchiveFramesReader(ArchiveFramesSource2 source, ArchiveFramesReceiverParams receiverParams, DataQueue<object> queue,
        int maxBufferedVideoFrames, ArchiveTypes archiveType)
    {
        _queue = queue;
        _maxBufferedVideoFrames = maxBufferedVideoFrames;
        _receiver = new ArchiveFramesReceiver(receiverParams, this, maxBufferedVideoFrames, source.CreateStrategy(archiveType), ArchiveChannelType.Default);
    }

    public bool IsWorking
    {
        get { return _receiver.IsWorking; }
    }

    public void StartWork()
    {
        _receiver.Start();
    }

    public void StopWork()
    {
        _stopped = true;
        _receiver.Dispose();
    }

    bool IArchiveFramesDistributor.Distribute(Guid channelId, ArchiveFrameData data)
    {
        while (!_stopped && _maxBufferedVideoFrames > 0 && _queue.Count >= _maxBufferedVideoFrames)
            Thread.Sleep(10);
        if (_stopped)
        {
            if (data.frame != null)
                data.frame.Dispose();
            return false;
        }
        if (data.frame != null)
            _queue.Enqueue(data.frame);
        else
            _queue.Enqueue(new ArchiveEndMark(channelId, data.EnqOfArchive));
        return true;
    }
}

/// <summary>The end of a channel's archive, as a binary client receives it after the last frame.</summary>
[Serializable]
public class ArchiveEndMark
{
    public ArchiveEndMark(Guid channelId, DateTime? lastFrameTime)
    {
        ChannelId = channelId;
        LastFrameTime = lastFrameTime;
    }

    public Guid ChannelId { get; private set; }

    public DateTime? LastFrameTime { get; private set; }
}

/// <summary>Plays one channel's archive and hands each frame (and the end mark) to its read callback.</summary>
public interface IArchivePlayer
{
    void SetReadCallback(Action<Guid, ArchiveFrameData> callback);

    void Play(bool isForward, double speed, bool canSkipFrames, bool isSoundOn, int streamMask, DateTime? startTime,
        bool endOnArchiveEnd, bool onlyKeyFrames, bool oneVideoFrameOnly, SearchTypes searchType);

    void Stop();
}

/// <summary>
/// Plays a channel's archive through an archive factory. Where the archive ends it hands on the end mark when
/// asked to (endOnArchiveEnd); else it waits for newer frames to be recorded and goes on from the last one.
/// </summary>
public class ArchivePlayer : IArchivePlayer, IArchiveFramesDistributor, IDisposable
{
    private const int RecordedWaitMs = 1000;
    private readonly IArchiveFramesReceiverFabric _fabric;
    private readonly Guid _channelId;
    private readonly User _user;
    private readonly string _forceServerUrl;
    private readonly bool _disableOldArchive;
    private readonly object _sync = new object();
    private readonly Guid _groupId = Guid.NewGuid();
    private Action<Guid, ArchiveFrameData> _callback;
    private IArchiveFramesReceiver _receiver;
    private Func<DateTime, ArchiveFramesReceiverParams> _paramsFrom;
    private bool _endOnArchiveEnd;
    private DateTime? _lastTime;
    private bool _stopped;

    public ArchivePlayer(IArchiveFramesReceiverFabric fabric, Guid channelId, User user, string forceServerUrl, bool disableOldArchive)
    {
        if (fabric == null)
            throw new ArgumentNullException("fabric");
        _fabric = fabric;
        _channelId = channelId;
        _user = user;
        _forceServerUrl = forceServerUrl;
        _disableOldArchive = disableOldArchive;
    }

    public void SetReadCallback(Action<Guid, ArchiveFrameData> callback)
    {
        _callback = callback;
    }

    public void Play(bool isForward, double speed, bool canSkipFrames, bool isSoundOn, int streamMask, DateTime? startTime,
        bool endOnArchiveEnd, bool onlyKeyFrames, bool oneVideoFrameOnly, SearchTypes searchType)
    {
        lock (_sync)
        {
            StopReceiver();
            _stopped = false;
            _endOnArchiveEnd = endOnArchiveEnd;
            _lastTime = null;
            Guid sessionId = Guid.NewGuid();
            _paramsFrom = time => new ArchiveFramesReceiverParams(_groupId, _channelId, new FrameLink(_channelId, time, null),
                isSoundOn ? new FrameLink(_channelId, time, null) : null, sessionId, isForward, speed, canSkipFrames, onlyKeyFrames,
                false, oneVideoFrameOnly, searchType, _disableOldArchive);
            StartReceiver(_paramsFrom(startTime ?? (isForward ? DateTime.MinValue : DateTime.MaxValue)));
        }
    }

    public void Stop()
    {
        lock (_sync)
        {
            _stopped = true;
            StopReceiver();
        }
    }

    public void Dispose()
    {
        Stop();
    }

    bool IArchiveFramesDistributor.Distribute(Guid channelId, ArchiveFrameData data)
    {
        lock (_sync)
        {
            if (_stopped)
            {
                if (data.frame != null)
                    data.frame.Dispose();
                return false;
            }
            if (data.frame != null)
                _lastTime = data.frame.FrameWrapper.TimeStamp;
        }
        if (data.frame == null && !_endOnArchiveEnd)
        {
            ThreadPool.QueueUserWorkItem(_ => GoOnAfterEnd());
            return false;
        }
        var callback = _callback;
        if (callback != null)
            callback(channelId, data);
        else if (data.frame != null)
            data.frame.Dispose();
        return true;
    }

    private void GoOnAfterEnd()
    {
        Thread.Sleep(RecordedWaitMs);
        lock (_sync)
        {
            if (_stopped || _paramsFrom == null)
                return;
            StopReceiver();
            StartReceiver(_paramsFrom(_lastTime.HasValue ? _lastTime.Value.AddTicks(1) : DateTime.MinValue));
        }
    }

    private void StartReceiver(ArchiveFramesReceiverParams receiverParams)
    {
        _receiver = _fabric.GetFramesReceiver(receiverParams, this, 0, _user, _forceServerUrl);
        _receiver.Start();
    }

    private void StopReceiver()
    {
        var receiver = _receiver;
        _receiver = null;
        if (receiver != null)
            ThreadPool.QueueUserWorkItem(_ => receiver.Dispose());
    }
}
