/*
 * Declares archive cleanup: checking whether space can be freed, freeing it per drive, deleting
 * files past a day limit, and reading the earliest archive time.
 */
using System;

internal interface IArchiveCleaner
{
    bool CanFreeSpace();
    bool TryFreeSpace(Guid driveId, out long deletedBytes);
    void DeleteFilesByMaxDeepness(double maxDeepnessInDays);
    bool TryGetMinArchiveTime(Guid driveId, out DateTime result);
}
