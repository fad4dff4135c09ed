/*
 * A media source over archives: it adds configs, checks drive slots, creates media readers, starts
 * and stops, flushes, and reports its drives and status.
 */
using System;
using System.Collections.Generic;
using Gardalor.NewArchive;
using Gardalor.Config;

internal interface IArchiveMediaSource
{
    void AddArchive(ArchiveConfig config);
    bool TryGetDriveSlot(Guid driveId, int slot);
    IMediaReader<MediaDescription> CreateMediaReader(MediaDescription mediaDescription, bool readOnly);
    void Start();
    void Stop();
    IEnumerable<ArchiveEntryRef> GetDrives();
    void Flush();
    ArchiveStatus GetStatus();
}
