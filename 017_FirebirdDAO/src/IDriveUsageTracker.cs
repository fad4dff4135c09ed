/*
 * Adds and subtracts sizes per drive Guid, and reads usage as an ArchiveSlot.
 */
using System;

internal interface IDriveUsageTracker
{
    ArchiveSlot GetUsage( IArchiveQuery prevFileProvider, long id );

    void AddUsage( Guid id, long size );

    void SubtractUsage( Guid id, long size );
}
