/*
 * One drive's archive store: it exposes its file index, creates readers for archive files, and
 * loads and stops the archive.
 */
using System;
using Gardalor.Config;

internal interface IArchiveStore
{
    Guid DriveId { get; }
    IArchiveFileLocator Index { get; }
    IFileReader CreateFileReader(ArchiveFile file);
    void AddArchive(ArchiveConfig config);
    bool TryGetDriveSlot(Guid driveId, int slot);
    void LoadAchive();
    void Stop();
    void UpdateDescriptionsFiles();
    ArchiveStatus GetStatus();
}
