/*
 * Catalog of ArchiveFile entries with a membership check, neighbour lookup, size updates and a
 * last time per drive Guid.
 */
using System;

internal interface IFileCatalog
{
    void Add( ArchiveFile file );

    void Remove( ArchiveFile file );

    ArchiveFile GetNext( ArchiveFile file );

    ArchiveFile GetPrev( ArchiveFile file );

    bool Contains( ArchiveFile file );

    void SetFileSize( ArchiveFile file, long size );

    bool TryGetLastTime( Guid fileLinkDriveId, out DateTime startTime );
}
