/*
 * A catalog of archive files: store, remove, neighbours, sizes, minimum time per drive, and the
 * age in days of a given time.
 */
using System;

internal interface IFileCatalog
{
    ArchiveFile GetPrevious(ArchiveFile file);
    ArchiveFile GetNext(ArchiveFile file);
    void Store(ArchiveFile file);
    void Clear();
    void Remove(ArchiveFile file);
    double GetAgeInDays(DateTime time);
    void SetSize(ArchiveFile file, long size);
    bool TryGetMinTime(Guid driveId, out DateTime minTime);
}
