using System;
using System.Collections.Generic;
using Gardalor.NewArchive;

/// <summary>
/// Data side of the external archive sync of one client: takes the time ranges that monitoring
/// queued, receives their frames from the external archiving service part by part and hands each
/// part to the archive writer. An error leaves the range in hand, to be tried again on the next
/// pass.
/// </summary>
internal class SyncDataProvider
{
    private readonly Guid _uuid;
    private readonly IPendingItemQueue _monitoring;
    private readonly IArchiveWriter _archiveWriter;
    private readonly IExternalArchiveFramesReceiver _receiver;
    private ITimeRange _current;

    public SyncDataProvider(Guid uuid, IPendingItemQueue monitoring, ArchiveInfo archiveInfo, IArchiveWriter archiveWriter,
        IExternalArchiveFramesReceiver receiver)
    {
        _uuid = uuid;
        _monitoring = monitoring;
        _archiveWriter = archiveWriter;
        _receiver = receiver;
    }

    /// <summary>
    /// End of the last range synced whole (null while none is); the sync's writer filters its dates
    /// by it.
    /// </summary>
    public DateTime? IntervalsWhenActivity { get; private set; }

    /// <summary>
    /// Whether the last sync step went through (false after an error).
    /// </summary>
    public bool LastSyncOperationOk { get; private set; }

    public bool ExecCleanup()
    {
        return _receiver.Cleanup(_uuid);
    }

    /// <summary>
    /// True while there is a range to sync: the one in hand, else the next one that monitoring
    /// queued.
    /// </summary>
    public bool ExecSyncWithMonitoring()
    {
        if (_current == null)
            _monitoring.TryDequeue(out _current);
        return _current != null;
    }

    /// <summary>
    /// Syncs the next part of the range in hand; needWait when the service has no part ready yet.
    /// </summary>
    public void ExecSync(out bool needWait)
    {
        LastSyncOperationOk = false;
        List<ValueWithTime<ArchiveFile>> files;
        List<FileLinks> fileLinks;
        ArchiveIndex index;
        bool rangeDone;
        needWait = !_receiver.TryReceiveFrames(_uuid, _current, out files, out fileLinks, out index, out rangeDone);
        if (!needWait)
        {
            _archiveWriter.FlushFiles(files, fileLinks, index);
            if (rangeDone)
            {
                IntervalsWhenActivity = _current.EndTime;
                _current = null;
            }
        }
        LastSyncOperationOk = true;
    }

    /// <summary>
    /// Ends a pass: what was handed to the writer is written out. May be called more than once.
    /// </summary>
    public void CloseArchiveConnection()
    {
        _archiveWriter.Flush();
    }
}
