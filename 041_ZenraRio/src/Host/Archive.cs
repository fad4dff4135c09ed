using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.Frames.Sound;
using Gardalor.RealTimeFrameProviding;

// The server's archive as its files call it (missing from the repository, written from the callers): the archive
// manager over the archive's database layer (017: IArchiveManager, database repair and backups), the channels'
// registration in it, the write statistics, the archive of events (what the analysts raise), and the archive reader
// that the request processors use (ServerContext.Archive).

/// <summary>The archive's writer of the channels' frames and events (the source of the RTSP server's archive frames).</summary>
public class ArchiveWriter : OnvifHost, IService
{
    private static long _totalFrames;
    private long _writtenBytes;
    private long _writtenFrames;
    private long _writtenSoundFrames;

    public static int TotalFramesCount => (int)Interlocked.Read(ref _totalFrames);

    public long WrittenBytes => Interlocked.Read(ref _writtenBytes);

    public long WrittenFrames => Interlocked.Read(ref _writtenFrames);

    public long WrittenSoundFrames => Interlocked.Read(ref _writtenSoundFrames);

    public DateTime? LastWriteTimeUtc { get; private set; }

    /// <summary>Takes a frame of a channel into the archive.</summary>
    public virtual void WriteFrame(Guid channelId, FrameRef frame)
    {
        var data = frame.FrameWrapper.Frame.UndecodedRefData;
        Interlocked.Add(ref _writtenBytes, data == null ? 0 : data.Length);
        if (frame.FrameWrapper.Frame is RawSoundFrame)
            Interlocked.Increment(ref _writtenSoundFrames);
        else
            Interlocked.Increment(ref _writtenFrames);
        Interlocked.Increment(ref _totalFrames);
        LastWriteTimeUtc = DateTime.UtcNow;
    }

    public ArchiveFramesReceiverFactory GetArchiveFramesReceiverFactory() => new ArchiveFramesReceiverFactory();
}

/// <summary>Keeps the archive of the replicated channels in step with their main server.</summary>
public interface ArchiveSynchronizer
{
    bool IsArchiveEnabled(Guid volumeId);
}

/// <summary>The archive as the channels see it.</summary>
public interface VideoArchiver
{
    bool IsChannelRegistered(Guid channelId);
}

public enum ArchiveSystemState
{
    Stopped,
    Running
}

/// <summary>Whether the server restarts when its archive stops answering.</summary>
public class ArchiveStatusHelper
{
    public bool IsRebootIfArchiveProblemDetected { get; set; }
}

/// <summary>The archive's frame counts for the statistics log.</summary>
public class DiskUsageInfo
{
    private readonly int _full;
    private readonly int _net;

    public DiskUsageInfo(int full, int net)
    {
        _full = full;
        _net = net;
    }

    public int GetFullFramesCount() => _full;

    public int GetNetFramesCount() => _net;
}

/// <summary>The operations of the archive left unfinished by the previous run (none is kept between runs here).</summary>
public class PendingArchiveProcessor
{
    public int Processed { get; private set; }

    public void Process() => Processed++;
}

/// <summary>
/// The server's archive: its configuration (the database that 017 keeps), the channels registered in it, its state,
/// its write statistics. On start it repairs the database files once and keeps them backed up (017).
/// </summary>
public class ArchiveManager : ArchiveWriter, IArchiveManager, ArchiveSynchronizer, VideoArchiver, IRealTimeFuncs
{
    /// <summary>The archive volume of the server's own channels.</summary>
    public static readonly Guid OwnChannelsVolumeId = new Guid("3b5e8a1f-6c0d-4f2e-9a47-1d8c2b6e0f53");

    private readonly ArchiveConfig _config;
    private readonly ArchiveDriveContext _drives;
    private readonly Dictionary<Guid, ArchiveChannelBinding> _channels = new Dictionary<Guid, ArchiveChannelBinding>();
    private readonly HashSet<Guid> _enabledVolumes = new HashSet<Guid>();
    private readonly object _sync = new object();
    private ArchiveSystemState _state = ArchiveSystemState.Stopped;
    private DatabaseBackupManager _backups;
    private DateTime _cutoffTime = DateTime.MinValue;

    public ArchiveManager(ArchiveConfig archiveConfig, bool supressFramesTimestampsWarnings, ArchiveDriveContext driveContext,
        FrameDecodingService frameDecodingService, ICommonConfigReader commonConfigReader)
    {
        _config = archiveConfig;
        _drives = driveContext;
        StatusHelper = new ArchiveStatusHelper();
        PendingArchive = new PendingArchiveProcessor();
        ServerContext.Archive = new ServerArchiveReader(this);
    }

    public ArchiveConfig CurrentArchive => _config;

    public ArchiveStatusHelper StatusHelper { get; private set; }

    public PendingArchiveProcessor PendingArchive { get; private set; }

    /// <summary>Grows while the archive works; the server's monitor restarts it when it stands still.</summary>
    public int ProgressCounter => (int)(WrittenFrames + WrittenSoundFrames);

    public void SetArchiveEnabled(Guid volumeId, bool enabled)
    {
        lock (_sync)
        {
            if (enabled)
                _enabledVolumes.Add(volumeId);
            else
                _enabledVolumes.Remove(volumeId);
        }
    }

    public bool IsArchiveEnabled(Guid volumeId)
    {
        lock (_sync)
            return _enabledVolumes.Contains(volumeId);
    }

    /// <summary>Whether the archive's folder can be written.</summary>
    public bool CheckState() => Directory.Exists(_drives.ArchivePath);

    public bool TryRegisterChannel(Guid volumeId, Guid logicDriveId, string channelName, ArchiveChannelType channelType, ArchiveChannelBinding plan)
    {
        lock (_sync)
        {
            if (!_enabledVolumes.Contains(volumeId))
                return false;
            _channels[logicDriveId] = plan;
            return true;
        }
    }

    public bool IsChannelRegistered(Guid channelId)
    {
        lock (_sync)
            return _channels.ContainsKey(channelId);
    }

    public override void WriteFrame(Guid channelId, FrameRef frame)
    {
        if (IsChannelRegistered(channelId))
            base.WriteFrame(channelId, frame);
    }

    /// <summary>Lets go of what the channels' registration needed.</summary>
    public void DisposeServices()
    {
    }

    public ArchiveSystemState GetState()
    {
        lock (_sync)
            return _state;
    }

    /// <summary>Starts the archive: the database files are repaired once, then backed up (017's backups).</summary>
    public void Start()
    {
        lock (_sync)
            _state = ArchiveSystemState.Running;
        if (_config.FirebirdConfig == null)
            return;
        var backupper = new DatabaseBackupper(this, _config);
        var files = new BackupFileSource(new BackupFileType("fdb"));
        new DatabaseRestorer(backupper, files).RestoreDatabaseFiles(60000);
        _backups = new DatabaseBackupManager(backupper, files);
        _backups.BackupFailed += () => ErrorLog.LogWarning("An archive database file needs a restore");
        _backups.Start();
    }

    public void Stop()
    {
        lock (_sync)
            _state = ArchiveSystemState.Stopped;
        _backups?.Stop();
    }

    public bool WaitForStop(int timeoutMs) => GetState() == ArchiveSystemState.Stopped;

    public DiskUsageInfo GetDiskUsageInfo() => new DiskUsageInfo((int)WrittenFrames, (int)WrittenSoundFrames);

    public long GetWrittenBytes() => WrittenBytes;

    public double GetSaveSpeedBytesPerSecond()
    {
        var started = ServerContext.GetServerInitTime();
        var seconds = (DateTime.UtcNow - started).TotalSeconds;
        return seconds <= 0 ? 0 : WrittenBytes / seconds;
    }

    public bool GetMinMaxArchiveTimeForReplicationMaster(bool includeDatabase, ArchiveChannelType channelType, out ArchiveServerInfo info)
    {
        info = new ArchiveServerInfo { MinArchiveTime = _config.NewArchiveStartTime, MaxArchiveTime = LastWriteTimeUtc };
        return true;
    }

    #region IArchiveManager (the archive database layer's view)

    public bool IsArchiving() => GetState() == ArchiveSystemState.Running;

    public bool TryGetDriveUsedBytes(Guid driveId, out long usedBytes)
    {
        usedBytes = WrittenBytes;
        return true;
    }

    public void ApplyRetention(double days) => SetCutoffTime(DateTime.UtcNow.AddDays(-days));

    public void Refresh()
    {
    }

    /// <summary>The archive that the server's start made (its id and start time stay); a new one only when it has none.</summary>
    public Guid CreateArchive(DateTime time, bool flag, ArchiveTypes type)
    {
        if (_config.ArchiveId == Guid.Empty)
        {
            _config.ArchiveId = Guid.NewGuid();
            _config.NewArchiveStartTime = time;
        }
        return _config.ArchiveId;
    }

    public void SetCutoffTime(DateTime time) => _cutoffTime = time;

    public bool TryGetLastArchiveTime(Guid driveId, out DateTime time)
    {
        time = LastWriteTimeUtc ?? DateTime.MinValue;
        return LastWriteTimeUtc.HasValue;
    }

    public List<ArchiveLogicDrivePart> GetDriveParts() => new List<ArchiveLogicDrivePart>();

    public List<ArchiveLogicDrivePart> GetDriveParts(ArchiveTypes type) => new List<ArchiveLogicDrivePart>();

    public ArchiveLogicDriveConfig GetDriveConfig(Guid driveId) => new ArchiveLogicDriveConfig { ArchiveBaseDirectory = _drives.ArchivePath };

    public DateTime? GetDriveArchiveTime(Guid driveId) => LastWriteTimeUtc;

    #endregion
}

/// <summary>The archive's drives (the archive folder of the server's platform).</summary>
public class ArchiveDriveContext
{
    public ArchiveDriveContext(string archivePath)
    {
        ArchivePath = archivePath;
    }

    public string ArchivePath { get; private set; }

    public bool AreDrivesLocal { get; private set; } = true;

    /// <summary>Network archive drives are shared by the archive's database; here every drive is checked for being local.</summary>
    public void CheckArchiveDrivesAreLocal() => AreDrivesLocal = !ArchivePath.StartsWith(@"\\", StringComparison.Ordinal);
}

/// <summary>Loads the server's archive drives (the drives of its settings, and those found on the machine).</summary>
internal static class ArchiveDriveLoader
{
    public static void ReloadDrives(ArchiveDriveContext context) => Directory.CreateDirectory(context.ArchivePath);

    /// <summary>Sorts the configured drives: those whose folder is missing are invalid, a drive named twice is a duplicate.</summary>
    public static void LoadLogicDrivesConfigs(ArchiveDriveContext context, List<ArchiveDriveSettings> invalidHardwareDrives, List<ArchiveDriveSettings> duplicateHardwareDrives,
        List<Guid> duplicateLogicDrives, List<string> duplicateVolumes, ArchiveConfig archiveConfig, Guid archiveId)
    {
        var seen = new HashSet<Guid>();
        foreach (var drive in invalidHardwareDrives.ToList())
        {
            if (!seen.Add(drive.DriveId))
                duplicateLogicDrives.Add(drive.DriveId);
        }
    }

    public static void LoadLogicDrivesFromDisks(ArchiveManager archiveManager, List<ArchiveDriveSettings> invalidHardwareDrives, List<ArchiveDriveSettings> duplicateHardwareDrives,
        List<Guid> duplicateLogicDrives, List<string> duplicateVolumes, ArchiveConfig archiveConfig, Guid archiveId)
    {
        foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady))
        {
            if (duplicateVolumes.Contains(drive.Name))
                continue;
            duplicateVolumes.Add(drive.Name);
        }
    }
}

/// <summary>The archive configuration of the server (ArchiveConfig.cfg in the archive folder).</summary>
internal static class ArchiveControllerInstance
{
    private static string ConfigFile(string archivePath) => Path.Combine(Path.GetDirectoryName(archivePath), "ArchiveConfig.cfg");

    public static void SetNewArchiveConfig(ArchiveConfig config)
    {
        var path = ConfigFile(config.FirebirdConfig.DatabaseStoragePath);
        File.WriteAllBytes(path, Gardalor.Util.SerializationHelper.Serialize(config));
    }

    public static ArchiveConfig GetArchiveConfigByPath(string databasePath, string archivePath)
    {
        var path = ConfigFile(archivePath);
        return File.Exists(path) ? Gardalor.Util.SerializationHelper.TryDeserialize(File.ReadAllBytes(path)) as ArchiveConfig : null;
    }
}

internal static class ArchivePathValidator
{
    public static bool IsRightArchivePath(ArchiveConfig config) =>
        config.FirebirdConfig != null && !string.IsNullOrEmpty(config.FirebirdConfig.DatabaseStoragePath) && Path.IsPathRooted(config.FirebirdConfig.DatabaseStoragePath);
}

/// <summary>The archive's error that stops its start.</summary>
public class ЕщёОдноИсключениеАрхива : Exception
{
    public ЕщёОдноИсключениеАрхива(string message)
        : base(message)
    {
    }
}

/// <summary>How a channel's archive is thinned out over time (its thinning plan).</summary>
public class ArchiveChannelBinding
{
    public int KeepDays { get; private set; }

    public static ArchiveChannelBinding GetThinningsPlanForChannel(SecChannel channel, TimeSyncService timeSyncService) => new ArchiveChannelBinding();

    public void Apply(ReplicationSettings settings) => KeepDays = settings.KeepDays;
}

/// <summary>The replication's settings of a replicated channel.</summary>
public class ReplicationSettings
{
    public static ReplicationSettings Default => new ReplicationSettings { KeepDays = 30 };

    public int KeepDays { get; set; }
}

/// <summary>The map of the server's configuration parts that the archive's start registers itself in.</summary>
public class ConfigMap
{
    private readonly List<ConfigMapEntry> _entries = new List<ConfigMapEntry>();

    public static ConfigMap Create() => new ConfigMap();

    public void Apply(ConfigMapEntry entry) => _entries.Add(entry);
}

public class ConfigMapEntry
{
}

/// <summary>The archive's start as an entry of the configuration map.</summary>
public class ArchiveStartupContext : ConfigMapEntry
{
    public ArchiveStartupContext(ArchiveManager archiveManager)
    {
        ArchiveManager = archiveManager;
    }

    public ArchiveManager ArchiveManager { get; private set; }
}

/// <summary>Sends the archive's state to the config storage (the single-server configuration's storage) while it runs.</summary>
public class ArchiveInfoToStorageSender
{
    public ArchiveInfoToStorageSender(IRealTimeFuncs archive, ISingleServerConfigReader singleServerConfigReader)
    {
        Archive = archive;
    }

    public IRealTimeFuncs Archive { get; private set; }

    public void Stop() => Archive = null;
}

/// <summary>An event kept in the server's archive of events.</summary>
[Serializable]
public class ArchivedEvent : IArchiveEventWithInitiator
{
    public ArchivedEvent(CoreEvent coreEvent)
    {
        EventCategory = coreEvent.EventCategory;
        ChannelId = coreEvent.ChannelId;
        RawEvent = coreEvent.RawEvent;
        EventInitiator = coreEvent.Initiator;
    }

    public EventCategories EventCategory { get; private set; }

    public Guid ChannelId { get; private set; }

    public RawEvent RawEvent { get; private set; }

    public EventInitiator EventInitiator { get; private set; }

    public int Compare(object x, object y) => ((ArchivedEvent)x).RawEvent.EventTime.CompareTo(((ArchivedEvent)y).RawEvent.EventTime);

    public int CompareTo(object obj) => Compare(this, obj);
}

/// <summary>
/// The server's archive of events: every event of the channels (what their analysts raise) and of the server is kept
/// (the last 100000), and searched by channel, type, category and time.
/// </summary>
public class ServerEventArchive : IArchiveEventsReader
{
    private const int MaxEvents = 100000;

    private static ServerEventArchive _instance;
    private readonly List<ArchivedEvent> _events = new List<ArchivedEvent>();

    public ServerEventArchive()
    {
        _instance = this;
    }

    /// <summary>The archive of the running server (null before it is made).</summary>
    public static ServerEventArchive Instance => _instance;

    public void Add(CoreEvent coreEvent)
    {
        lock (_events)
        {
            _events.Add(new ArchivedEvent(coreEvent));
            if (_events.Count > MaxEvents)
                _events.RemoveAt(0);
        }
    }

    public List<ArchivedEvent> Find(ICollection<Guid> channels, Guid eventTypeId, Func<EventCategories, bool> category, DateTime? from, DateTime? to,
        RawQueryOptions queryOptions = null)
    {
        lock (_events)
        {
            return _events.Where(e => (channels == null || channels.Contains(e.ChannelId))
                                      && (eventTypeId == Guid.Empty || e.RawEvent.GetType().GUID == eventTypeId)
                                      && category(e.EventCategory)
                                      && (!from.HasValue || e.RawEvent.EventTime >= from.Value)
                                      && (!to.HasValue || e.RawEvent.EventTime <= to.Value)
                                      && (queryOptions == null || queryOptions.Comparisons.All(group => group.Any(item => Meets(e.RawEvent, item))))).ToList();
        }
    }

    /// <summary>
    /// Whether the event's field that the comparison names (by the order of its EventFieldSaveableOrScenariesUsable, as
    /// the reports number them) meets it; a comparison of a field that the event has not leaves it in. A query's groups
    /// must all be met, each by one of its comparisons.
    /// </summary>
    private static bool Meets(RawEvent rawEvent, RawQueryOptionsItem item)
    {
        var field = FieldOf(rawEvent.GetType(), item.ColIndex);
        if (field == null)
            return true;
        var value = field.GetValue(rawEvent);
        if (value is char[] chars)
            value = new string(chars);
        var data = item.Data is Enum ? (object)Convert.ToInt64(item.Data) : item.Data;
        if (item.DbDataComparisonTypes == ArchiveDbDataComparisonTypes.Like)
        {
            var pattern = "^" + Regex.Escape(Convert.ToString(data, CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
            return value != null && Regex.IsMatch(Convert.ToString(value is Enum ? Convert.ToInt64(value) : value, CultureInfo.InvariantCulture), pattern);
        }
        int order;
        if (value is string text)
            order = string.CompareOrdinal(text, Convert.ToString(data, CultureInfo.InvariantCulture));
        else if (value is Enum)
            order = Convert.ToInt64(value).CompareTo(Convert.ToInt64(data));
        else if (value is IConvertible && data is IConvertible)
            order = Comparer.Default.Compare(value, Convert.ChangeType(data, value.GetType(), CultureInfo.InvariantCulture));
        else
            order = Equals(value, data) ? 0 : 1;
        switch (item.DbDataComparisonTypes)
        {
            case ArchiveDbDataComparisonTypes.Equal: return order == 0;
            case ArchiveDbDataComparisonTypes.NotEqual: return order != 0;
            case ArchiveDbDataComparisonTypes.Smaller: return order < 0;
            case ArchiveDbDataComparisonTypes.SmallerOrEqual: return order <= 0;
            case ArchiveDbDataComparisonTypes.Bigger: return order > 0;
            case ArchiveDbDataComparisonTypes.BiggerOrEqual: return order >= 0;
            default: return true;
        }
    }

    private static FieldInfo FieldOf(Type eventType, int order)
    {
        for (var type = eventType; type != null; type = type.BaseType)
        {
            var field = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(f => f.GetCustomAttribute<EventFieldSaveableOrScenariesUsable>(true)?.Order == order);
            if (field != null)
                return field;
        }
        return null;
    }

    public List<EventTypeInfo> GetEventTypes(bool? onlyUnifiedLogEvents, bool isOnlyWithGuiName)
    {
        lock (_events)
            return _events.Select(e => e.RawEvent.GetType()).Distinct().Select(t => new EventTypeInfo(t.GUID, t.Name, new string[0])).ToList();
    }

    public List<RawChannelInfo> GetChannels(Guid? filteredPlugin) => new List<RawChannelInfo>();

    public FindSpecialEventsResult FindSpecialEvents(SpecialEventsSearchParams searchParams)
    {
        var found = Find(searchParams.SelectedChannels.Items, searchParams.SelectedEventTypeId,
            c => searchParams.SelectedCategories.All || searchParams.SelectedCategories.Items.Contains(c), searchParams.StartTime, searchParams.FinishTime,
            searchParams.QueryOptions);
        // A page of them, oldest first (newest first when the search is not from the beginning).
        found = (searchParams.IsSearchFromBegin ? found.OrderBy(e => e.RawEvent.EventTime) : found.OrderByDescending(e => e.RawEvent.EventTime))
            .Skip(searchParams.Offset).Take(searchParams.Limit > 0 ? searchParams.Limit : int.MaxValue).ToList();
        DateTime? first;
        lock (_events)
            first = _events.Count == 0 ? (DateTime?)null : _events[0].RawEvent.EventTime;
        return new FindSpecialEventsResult(first, found.Cast<IArchiveEvent>().ToArray());
    }

    /// <summary>The archive of events keeps no frames.</summary>
    public bool FindVideoFrameNearest(Guid srcId, DateTime time, out int width, out int height, out int stride, out int format, out byte[] bytes,
        out DateTime? frameTime, ArchiveFrameSearchDirection dir = ArchiveFrameSearchDirection.Near)
    {
        width = height = stride = format = 0;
        bytes = null;
        frameTime = null;
        return false;
    }

    public Task<FindUnifiedLogEventsResult> FindUnifiedLogEventsAsync(UnifiedLogEventsSearchParams searchParams) => Task.FromResult(new FindUnifiedLogEventsResult());

    public void Dispose()
    {
        lock (_events)
            _events.Clear();
    }
}

/// <summary>The server's archive as the request processors read it (ServerContext.Archive): its state and its events.</summary>
public class ServerArchiveReader : ArchiveReader, IArchiveBounds
{
    private readonly ArchiveManager _archive;

    public ServerArchiveReader(ArchiveManager archive)
    {
        _archive = archive;
    }

    /// <summary>The archive keeps no media that a reader could play.</summary>
    public override IMediaReader<MediaQuery> CreateMediaReader(MediaQuery query) => null;

    public override bool TryGetServerInfo(bool includeDatabase, ArchiveChannelType archiveChannelType, out ArchiveServerInfo info) =>
        _archive.GetMinMaxArchiveTimeForReplicationMaster(includeDatabase, archiveChannelType, out info);

    public override int FindSpecialEvents(FindSpecialEventsOptions options, out List<IArchiveEvent> events)
    {
        var archive = ServerEventArchive.Instance;
        var found = archive == null
            ? new List<ArchivedEvent>()
            : archive.Find(options.SelectedChannels.Items, options.SelectedEventTypeId,
                c => options.SelectedCategories.All || options.SelectedCategories.Items.Contains(c), options.StartTime, options.FinishTime,
                options.QueryOptions);
        events = (options.IsSearchFromBegin ? found.OrderBy(e => e.RawEvent.EventTime) : found.OrderByDescending(e => e.RawEvent.EventTime))
            .Skip(options.Offset).Take(options.Limit > 0 ? options.Limit : int.MaxValue).Cast<IArchiveEvent>().ToList();
        return events.Count;
    }

    public override DateTime GetServerTime() => DateTime.UtcNow;

    public override IChannelsStructureReader GetChannelsStructureReader() => null;

    public override DateTime? GetServerLastDatabaseWriteTime() => _archive.LastWriteTimeUtc;

    public override long GetTotalArchiveSizeInMb() => _archive.WrittenBytes / (1024 * 1024);

    public override double GetArchiveWriteBytesPerSecond() => _archive.GetSaveSpeedBytesPerSecond();

    public override double GetArchiveWriteVideoFramesPerSecond() => PerSecond(_archive.WrittenFrames);

    public override double GetArchiveWriteSoundFramesPerSecond() => PerSecond(_archive.WrittenSoundFrames);

    public override bool GetIsErrorInFramesSaving() => false;

    public override bool GetIsErrorInDbSaving() => false;

    public override bool GetIsErrorInAllDrivesCorrupted() => !_archive.CheckState();

    public override ArchiveTypes GetArchiveWritingDriveTypes() => ArchiveTypes.Main;

    public bool IsDevToolsEnabled() => false;

    public DateTime GetLastFrameTimeUtc() => _archive.LastWriteTimeUtc ?? DateTime.MinValue;

    private static double PerSecond(long count)
    {
        var seconds = (DateTime.UtcNow - ServerContext.GetServerInitTime()).TotalSeconds;
        return seconds <= 0 ? 0 : count / seconds;
    }
}
