/*
 * A registry of archive files with membership checks, neighbour lookup, size updates and minimum
 * time per drive.
 */
using System;

internal interface IFileRegistry
{
    void Add(ArchiveFile file);
    void Remove(ArchiveFile file);
    ArchiveFile GetPrevious(ArchiveFile file);
    ArchiveFile GetNext(ArchiveFile file);
    bool Contains(ArchiveFile file);
    void SetSize(ArchiveFile file, long size);
    bool TryGetMinTime(Guid driveId, out DateTime minTime);
}
