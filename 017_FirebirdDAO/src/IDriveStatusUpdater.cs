/*
 * Records status for each drive: full flag, free bytes and last check time.
 */
using System;

internal interface IDriveStatusUpdater
{
    void MarkDriveFull(Guid driveId);
    void SetFreeSpace(Guid driveId, long freeBytes);
    void SetLastCheck(Guid driveId, DateTime time);
}
