/*
 * Manages logical archive drives. It covers readiness, free space per drive, retention depth in
 * days, refresh, drive creation, archive times, and each drive's parts, config and last check
 * time.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.NewArchive;

public interface IArchiveLogicDriveManager
{
    bool IsReady();
    bool TryGetFreeSpace(Guid driveId, out long freeBytes);
    void SetMaxDeepness(double maxDeepnessInDays);
    void Refresh();
    Guid CreateDrive(DateTime time, bool isMain, ArchiveTypes archiveType);
    void SetArchiveTime(DateTime time);
    bool TryGetArchiveTime(Guid driveId, out DateTime time);
    List<ArchiveLogicDrivePart> GetDriveParts();
    /// <summary>
    /// This overload narrows the parts to one archive type.
    /// </summary>
    List<ArchiveLogicDrivePart> GetDriveParts(ArchiveTypes archiveType);
    ArchiveLogicDriveConfig GetDriveConfig(Guid driveId);
    DateTime? GetLastCheck(Guid driveId);
}
