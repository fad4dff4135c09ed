/*
 * Frees space per drive, deletes by maximum depth in days and reports the earliest archive time.
 */
using System;

internal interface IArchiveSpaceManager
{
    bool CanFreeSpace();
    bool TryFreeSpace(Guid driveId, out long deletedBytes);
    void DeleteFilesByMaxDeepness(double maxDeepnessInDays);
    bool TryGetMinArchiveTime(Guid driveId, out DateTime result);
}
