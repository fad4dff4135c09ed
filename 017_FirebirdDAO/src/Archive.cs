/*
 * Declares the contracts of a media archive layer, with no implementations: sinks and savers that
 * take incoming frames, a record repository and archive index that map channels, drives and
 * records to streams, writers and readers over archive files, drive selection and space
 * reclamation, and database file management, plus file name constants. The types connect through
 * their signatures: IArchiveOpener yields an IArchiveWriter along with native handles,
 * IArchiveDrive exposes an IArchiveStore, and IArchiveReader.Seek hands back an IFragmentWriter.
 * Six interfaces extend IDisposable, so whoever obtains those objects is responsible for disposing
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor.Config;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

internal interface IDescriptionResolver
{
    ResolvedDescription ResolveDescription(DescriptionRequest request);
}

internal interface IFrameSink
{
    void WriteFrame(ArchiveFrame frame);
}

internal interface IMediaRecordRepository
{
    void SaveRecord(ChannelKey channel, MediaRecord record);

    /// <summary>
    /// Both lookups return success as a bool and pass the record out; TryGetRecord is keyed by
    /// media description, TryGetState by channel.
    /// </summary>
    bool TryGetRecord(MediaDescription description, out MediaRecord record);

    bool TryGetState(ChannelKey channel, out MediaRecord record);

    List<ArchivePartition> GetRecordList(MediaDescription description);

    MediaRecordSet GetRecordSet();

    void SetRecordSet(MediaRecordSet recordSet);
}

internal interface IArchiveIndex
{
    DateTime GetTimestamp(ArchiveRecordKey record);

    IReadableStream OpenStream(ArchiveRecordKey record);

    IReadableStream OpenStream(ArchiveDataFile dataFile);

    /// <summary>
    /// Only this overload takes a create flag; all three OpenArchiveStream overloads take a
    /// starting byte position.
    /// </summary>
    IArchiveStream OpenArchiveStream(ArchiveRecordKey record, long position, bool create);

    IArchiveStream OpenArchiveStream(ArchiveDataFile dataFile, long position);

    IArchiveStream OpenArchiveStream(ArchiveBlock block, long position);

    bool TryGetFlag(ArchiveRecordKey record, out bool flag);

    bool IsFileValid(ArchiveDataFile dataFile);

    bool IsEntryValid(ArchiveBlock block);

    /// <summary>
    /// The total size comes back through the out parameter, and the bool reports whether it was
    /// obtained.
    /// </summary>
    bool TryGetTotalSize(out long totalSize);

    bool ContainsDrive(ChannelKey channel, Guid driveId);

    IEnumerable<Guid> GetAllDriveIds();

    IEnumerable<ArchiveTypes> GetArchiveTypes(Guid driveId);


    IEnumerable<ArchiveEntry> GetArchiveEntries(Guid driveId, ArchiveTypes archiveType);

    IEnumerable<Guid> GetEntryIds(Guid driveId, ArchiveTypes archiveType, ArchiveEntry entry);

    /// <summary>
    /// Takes the same inputs as GetEntryIds plus an afterId that marks where the returned ids
    /// begin.
    /// </summary>
    IEnumerable<Guid> GetEntryIdsAfter(Guid driveId, ArchiveTypes archiveType, ArchiveEntry entry, Guid afterId);

    IEnumerable<Guid> GetAllRecordIds();

    IEnumerable<Guid> GetRecordIds(Guid driveId);
}

internal interface IMediaArchive
{
    void RegisterListener(ArchiveListener listener);

    bool CheckDriveStatus(Guid driveId, int timeoutMs);

    IMediaReader<MediaDescription> OpenReader(MediaDescription description, bool live);

    void Start();

    void ReleaseLocks();

    IEnumerable<ArchiveInfo> GetArchiveInfos();

    void Stop();

    ArchiveSession OpenSession();
}

internal interface IDriveUsage
{
    long GetUsedBytes(Guid driveId);

    void SetUsedBytes(Guid driveId, long usedBytes);

    void ResetUsage();
}

internal interface IPositionLocator
{
    PositionInfo LocatePosition(double position);
}

internal interface IChannelModeProvider
{
    ChannelArchiveModes GetChannelArchiveMode(MediaDescription mediaDescription);
}

internal interface IArchiveHeader
{
    void SetLastUpdate(DateTime lastUpdate);

    List<HeaderEntry> GetEntries();

    void AddEntry(HeaderEntry entry);

    byte[] GetHeaderBytes();

    void SetHeaderBytes(byte[] headerBytes);
}

internal interface IFrameSelector
{
    bool SelectEntry(List<HeaderEntry> entries, DateTime time, double tolerance, out HeaderEntry entry);
}

/// <summary>
/// This is the write-side stream, with a settable position and a SetLength that can resize it.
/// IReadableStream below offers only count-based reads through ReadBytes.
/// </summary>
internal interface IArchiveStream : IDisposable
{
    long Position
    {
        get;
        set;
    }

    long Length
    {
        get;
    }

    void Write(byte[] buffer, int offset, int count);

    void SetLength(long length);
}

internal interface IReadableStream : IDisposable
{
    long Position
    {
        get;
        set;
    }

    long Length
    {
        get;
    }

    byte[] ReadBytes(int count);
}

internal interface IDatabaseCompactor : IDisposable
{
    CompactionSession Open(CompactionOptions options);

    bool IsCompactable();

    /// <summary>
    /// The number of bytes removed comes back through the out parameter, not as a return value.
    /// </summary>
    void ShrinkFile(out long shrinkedBytes);
}

internal interface IVideoFrameSink
{
    DateTime GetFrameTime();

    void ProcessVideoFrame(RawFrameWrapper fr);
}

internal interface IArchiveFrameSaver
{
    void ProcessFrameForArchiveSave(RawFrameWrapper frame);

    /// <summary>
    /// Returns whether frames were produced and passes them out as an array. The caller says
    /// through sourceReachEndOfArchive whether its source has reached the end of the archive.
    /// </summary>
    bool QueryFrameForArchiveSave(out RawFrameWrapper[] frames, bool sourceReachEndOfArchive);
}

internal interface IArchiveWriter
{
    void BeginWrite(ArchiveFile file);

    void EndWrite(ArchiveFile file);

    /// <summary>
    /// Takes a wait limit in milliseconds and returns a bool, so callers have to check the result
    /// rather than assume termination completed.
    /// </summary>
    bool TerminateAndWait(int waitMs);

    bool TrySaveArchiveIndex(ArchiveIndexData index, FileLinks[] fileLinkses);

    bool TryGetWriter(ArchiveRecordKey record, out ArchiveDataFile dataFile);

    void FlushWriters();

    /// <summary>
    /// Takes files paired with times, their file links and the index in one call.
    /// TrySaveArchiveIndex instead takes links as an array and reports success.
    /// </summary>
    void SaveBatch(List<ValueWithTime<ArchiveFile>> files, List<FileLinks> fileLinks, ArchiveIndexData index);
}

/// <summary>
/// IntPtr carries no ownership or finalization of its own, so releasing what a handle refers to is
/// left to the caller through FreeBlock.
/// </summary>
internal interface INativeBlockStore
{
    void StoreBlock(IntPtr handle, FileLinks fileLinks);

    FileLinks ReadBlock(IntPtr handle);

    void FreeBlock(IntPtr handle);
}

internal interface IPartitionLookup
{
    ArchivePartition GetPartition(ChannelKey channel);
}

internal interface IMediaRecordWriter
{
    void WriteRecord(Guid driveId, ArchiveListener listener);
}

internal interface IArchiveSizeCalculator
{
    long CalculateSize(ArchiveSizeSource source, IArchiveIndex index);
}

internal interface IArchiveIndexStore
{
    void SaveIndex(ArchiveIndexData index);

    bool TryLoadIndex(out ArchiveIndexData index, out List<ArchiveIndexData> backups);

    void DeleteIndex(ArchiveIndexData index);
}

internal interface IIdAllocator
{
    /// <summary>
    /// Ids are plain ints, and ReleaseId returns a bool so a caller can tell whether the release
    /// took effect.
    /// </summary>
    int NextId();

    bool IsIdUsed(int id);

    bool ReleaseId(int id);
}

internal interface IPathManager
{
    void DeletePath(string path);

    void CreatePath(string path);
}

internal interface IFileLinkIndex
{
    void RemoveIndexedFile(ArchiveFile file);

    /// <summary>
    /// Has the same shape as IArchiveStore.GetFilesBefore: it takes a byte target and a list of
    /// indexes and returns a list of files.
    /// </summary>
    List<ArchiveFile> FindFiles(long bytesToFree, List<IArchiveIndex> indexes);
}

internal interface IFileSequencer
{
    ArchiveFile TryFindNextFile(ArchiveFile file);

    ArchiveFile TryFindPrevFile(ArchiveFile file);
}

internal interface IFileNavigator
{
    ArchiveFile GetNextFile(ArchiveFile file);

    ArchiveFile GetPrevFile(ArchiveFile file);

    void SaveNavigationFile(ArchiveFile file);

    void ResetNavigation();

    void DeleteNavigationFile(ArchiveFile file);

    double GetTimeOffset(DateTime time);

    void SetNavigationSize(ArchiveFile file, long size);

    bool TryGetNavigationTime(Guid driveId, out DateTime time);
}

internal interface IFileLinkLoader
{
    FileLinks LoadFileLinks(ArchiveFile file);
}



internal interface IRefreshable
{
    void Refresh();
}

internal interface IMediaDescriptionStore
{
    void AddDescription(Guid driveId, MediaDescription description);

    void RemoveDescription(Guid driveId, MediaDescription description);

    ReadOnlyCollection<MediaDescription> GetDescriptions(Guid driveId);
}

internal interface IArchiveStore
{
    ArchiveFile GetFirstFile(ChannelKey channel);

    List<ArchiveFile> GetFilesBefore(long bytesToFree, List<IArchiveIndex> indexes);

    void RemoveFile(ArchiveFile file);

    void SaveFile(ArchiveFile file);

    void SetFileSize(ArchiveFile file, long size);

    ArchiveFile FindArchive(ChannelKey channel, DateTime time, SearchTypes searchType);

    ArchiveFile GetNextFile(ArchiveFile file);

    ArchiveFile GetPrevFile(ArchiveFile file);

    IEnumerable<ArchiveInfo> EnumerateArchives();

    List<ArchiveFile> GetAllFiles();

    List<RecordFragment> GetRecordFragments(ChannelKey channel, DateTime time);

    List<ArchiveDateTimeInterval> GetTimeIntervals(ChannelKey channel, DateTime from, DateTime to);

    void Compact();

    void RemoveDrive(ChannelKey channel);

    bool TryGetDriveTime(Guid driveId, out DateTime time);

    bool TryGetStartTime(ChannelKey channel, out DateTime time);
}

internal interface IArchiveOpener
{
    /// <summary>
    /// Returns the writer and also passes out native handles and an open state, so one call gives
    /// three results that the caller must take together.
    /// </summary>
    IArchiveWriter OpenArchive(IFileLinkWriter linkWriter, out List<IntPtr> handles, out ArchiveOpenState state);
}

internal interface IDriveOccupancy
{
    long GetDriveOccupiedBytes();
}

internal interface IDriveAvailability
{
    /// <summary>
    /// The bool argument asks for an additional check, and the two setters below mark a drive
    /// unavailable or available again.
    /// </summary>
    bool IsDriveAvailable(Guid drive, bool needAdditionalCheck);

    void SetDriveAsUnavailable(Guid drive);

    void SetDriveAsAvailable(Guid drive);
}

internal interface ISpaceReclaimer
{
    bool CanFreeSpace();

    bool TryFreeSpace(Guid driveId, out long deletedBytes);

    /// <summary>
    /// The depth is a double in days, so fractional days can be passed.
    /// </summary>
    void DeleteFilesByMaxDeepness(double maxDeepnessInDays);

    bool TryGetMinArchiveTime(Guid driveId, out DateTime result);
}

/// <summary>
/// Each drive carries its own id and store and opens a reader for a given archive file.
/// </summary>
internal interface IArchiveDrive
{
    Guid DriveId
    {
        get;
    }

    IArchiveStore Store
    {
        get;
    }

    IArchiveReader CreateFileReader(ArchiveFile file);

    void RegisterListener(ArchiveListener listener);

    bool CheckDriveStatus(Guid driveId, int timeoutMs);

    /// <summary>
    /// The name is used exactly as declared, and implementations and callers must match it.
    /// </summary>
    void LoadAchive();

    void ReleaseLocks();

    void UpdateDescriptionsFiles();

    ArchiveSession OpenSession();
}

internal interface IDateTimeFilter : IDisposable
{
    void SetDateLimit(DateTime? limit);
}

internal interface IFileLinkWriter
{
    void WriteFileLinks(ArchiveFile file, FileLinks fileLinks);
}

internal interface IArchiveReader : IDisposable
{
    ArchiveFile CurrentFile
    {
        get;
    }

    /// <summary>
    /// Seek returns an IFragmentWriter, which is itself IDisposable, so the caller disposes both
    /// the reader and the object Seek hands back.
    /// </summary>
    IFragmentWriter Seek(DateTime time, SearchTypes searchType, bool exact);

    FileLinks GetFileLinks();
}

internal interface IFragmentWriter : IDisposable
{
    void WriteFragment(ArchiveFragment fragment);
}

/// <summary>
/// Each factory method returns an IArchiveReader directly with no bool result, so the returned
/// value is the only sign of the outcome and the caller owns its disposal.
/// </summary>
internal interface IReaderFactory
{
    IArchiveReader TryCreateReader(DateTime dateTime, SearchTypes searchType);

    IArchiveReader TryCreateReader(ArchiveFile file);

    IArchiveReader TryCreateNextReader(ArchiveFile file);

    IArchiveReader TryCreatePrevReader(ArchiveFile file);
}

internal interface IDriveSpaceManager
{
    ArchiveEntryLocation LocateArchiveEntry(IArchiveIndex index, long position);

    void ReserveSpace(Guid driveId, long bytes);

    void ReleaseSpace(Guid driveId, long bytes);
}

internal interface IDriveTimeRecords
{
    void ClearDrive(Guid driveId);

    void SetDriveSize(Guid driveId, long size);

    void SetDriveTime(Guid driveId, DateTime time);
}

/// <summary>
/// Every timeout defaults to 0. C# takes the default from the declaration a call binds to, so calls
/// made through this interface get 0 even if an implementation declares a different default.
/// </summary>
public interface IDatabaseFileManager
{
    void BackupFile(IDatabaseFile dbFile, int timeoutMs = 0);

    void RestoreFile(IDatabaseFile dbFile, int timeoutMs = 0);

    void UnlockFile(IDatabaseFile dbFile, int timeoutMs = 0);

    void FixateFile(IDatabaseFile dbFile, int timeoutMs = 0);

    bool IsFileLocked(IDatabaseFile dbFile);

    bool IsFileFixated(IDatabaseFile dbFile);

    void PrepareRestore(IDatabaseFile dbFile);

    bool FinalizeFileRestore(IDatabaseFile dbFile);

    string GetBackupPath(string path);

    bool IsFileValid(IDatabaseFile dbFile);

    bool IsFileReadOnly(IDatabaseFile dbFile);
}

/// <summary>
/// Lock, unlock, fixate, backup and restore each return success as a bool here, unlike the void
/// methods of IDatabaseFileManager that take the same file.
/// </summary>
public interface IDatabaseFile
{
    bool Exists();

    bool TryLock(int timeoutMs = 0);

    bool TryUnlock(int timeoutMs = 0);

    bool TryFixate(int timeoutMs = 0);

    bool TryBackup(int timeoutMs = 0);

    bool TryRestore(int timeoutMs = 0);

    string GetFileName();

    List<string> GetFileNames();

    int GetVersion();

    int GetPageCount();

    DateTime GetLastModified();

    long GetFileSize();

    string GetChecksum();

    long GetFreeBytes();

    bool IsReadOnly();

    bool IsCorrupted();
}

/// <summary>
/// Like the two database file interfaces above, this one is public while the rest of the file is
/// internal.
/// </summary>
public interface IArchiveDriveRegistry
{
    bool HasDrives();

    bool TryGetDriveSize(Guid driveId, out long size);

    void SetMaxDepth(double maxDepthInDays);

    void RefreshDrives();

    /// <summary>
    /// Picks one drive id for a time, a read or write purpose and an archive type.
    /// </summary>
    Guid SelectDrive(DateTime time, bool forWrite, ArchiveTypes archiveType);

    void SetStartTime(DateTime time);

    bool TryGetStartTime(Guid driveId, out DateTime time);

    List<ArchiveLogicDrivePart> GetLogicDrives();

    List<ArchiveLogicDrivePart> GetLogicDrivesByType(ArchiveTypes archiveType);

    ArchiveLogicDriveConfig GetDriveConfig(Guid driveId);

    DateTime? GetDriveEndTime(Guid driveId);
}

internal interface IArchiveBlockChecker
{
    bool IsEntryUsed(ArchiveBlock block);

    bool IsDriveEmpty(ArchiveBlock block);
}

internal static class ArchiveFileNames
{
    /// <summary>
    /// The extensions are stored without a leading dot, unlike HeaderCopyFileName, which is a full
    /// file name, so code that joins them to a base name has to add the dot.
    /// </summary>
    internal const string HeaderExtension = "hdr";
    internal const string HeaderCopyFileName = "copy.hdr";
    internal const string DatabaseExtension = "db3";
    /// <summary>
    /// Exact journal file name as the constant holds it; matching against it is by
    /// whole name, so trimming or reformatting the value stops it from matching.
    /// </summary>
    internal const string JournalFileName = "db3-journal";
    /// <summary>
    /// This is a folder name, not an extension or a file name.
    /// </summary>
    internal const string ReplicationFolderName = "replication";
}
