/*
 * Public contract over the whole archive: whether it is enabled, free bytes and earliest time per
 * drive Guid, cleanup by age, archive creation, and logical drive parts with their config.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.NewArchive;

public interface IArchiveManager
{
    bool IsEnabled();
    bool TryGetFreeBytes(Guid p0, out long p1);
    void CleanupOlderThan(double p0);
    void Refresh();
    Guid CreateArchive(DateTime p0, bool p1, ArchiveTypes p2);
    void UpdateArchiveTime(DateTime p0);
    bool TryGetMinTime(Guid p0, out DateTime p1);
    List<ArchiveLogicDrivePart> GetLogicDriveParts();
    List<ArchiveLogicDrivePart> GetLogicDriveParts(ArchiveTypes p0);
    ArchiveLogicDriveConfig GetDriveConfig(Guid p0);
    /// <summary>
    /// The nullable result lets an implementation report no last write for a drive.
    /// </summary>
    DateTime? GetLastWriteTime(Guid p0);
}
