/*
 * Stores a byte amount for each drive id and can reset them all.
 */
using System;

internal interface IDriveSpaceTracker
{
    long GetDriveSpace(Guid driveId);
    void SetDriveSpace(Guid driveId, long bytes);
    void Reset();
}
