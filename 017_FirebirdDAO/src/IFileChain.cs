/*
 * Ordered chain of ArchiveFile entries with neighbour lookup, separate delete and remove calls, a
 * full reset, size updates, a last time per drive, and an age in days.
 */
using System;

internal interface IFileChain
{
    ArchiveFile GetNext( ArchiveFile file );

    ArchiveFile GetPrev( ArchiveFile file );

    void DeleteFile( ArchiveFile file );

    void ResetAll();

    void RemoveFile( ArchiveFile file );

    double GetAgeInDays( DateTime minDate );

    void SetFileSize( ArchiveFile file, long size );

    bool TryGetLastTime( Guid fileLinkDriveId, out DateTime startTime );
}
