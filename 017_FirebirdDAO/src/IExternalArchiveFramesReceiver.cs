using System;
using System.Collections.Generic;
using Gardalor.NewArchive;

/// <summary>
/// Client of the external archiving service, which holds the frames of a client's time ranges and
/// hands them on part by part (the program that runs the sync hands the client in).
/// </summary>
internal interface IExternalArchiveFramesReceiver
{
    /// <summary>
    /// Size of one part of a range, the interval that the sync's write sessions are opened with.
    /// </summary>
    double GetSyncFrameSplitSize();

    /// <summary>
    /// Time in ms that one sync operation may take.
    /// </summary>
    double GetSyncOperationTimeOut();

    /// <summary>
    /// Drops what the service keeps of an unfinished earlier sync of the client; false if it
    /// cannot be reached.
    /// </summary>
    bool Cleanup(Guid uuid);

    /// <summary>
    /// The next part of the range's frames as archive files; false when no part is ready yet.
    /// rangeDone tells that this part was the range's last.
    /// </summary>
    bool TryReceiveFrames(Guid uuid, ITimeRange range, out List<ValueWithTime<ArchiveFile>> files,
        out List<FileLinks> fileLinks, out ArchiveIndex index, out bool rangeDone);
}
