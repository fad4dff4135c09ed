/*
 * Contract for one archive drive, identified by DriveId, covering file readers, adding records,
 * locking, loading, reloading and status.
 */
using System;

internal interface IArchiveDrive
{
    Guid DriveId { get; }
    IArchiveStore Config { get; }
    IArchiveReader CreateFileReader(ArchiveFile file);
    void AddRecord(DriveRecord p0);
    bool TryLockDrive(Guid p0, int p1);
    void LoadAchive();
    void Reload();
    void UpdateDescriptionsFiles();
    ArchiveStatus GetStatus();
}
