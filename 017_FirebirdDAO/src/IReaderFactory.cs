/*
 * Creates IArchiveReader objects by time and search type, for a given file, or for the file after
 * or before it.
 */
using System;
using Gardalor.NewArchive;

internal interface IReaderFactory
{
    IArchiveReader TryCreateReader( DateTime dateTime, SearchTypes searchType );

    IArchiveReader TryCreateReader( ArchiveFile file );

    IArchiveReader TryCreateNextReader( ArchiveFile file );

    IArchiveReader TryCreatePrevReader( ArchiveFile file );
}
