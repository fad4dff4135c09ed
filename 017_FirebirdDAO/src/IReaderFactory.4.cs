/*
 * Creates archive readers by date-time and search type, for a given file entry, or for that
 * entry's neighbours.
 */
using System;
using Gardalor;

internal interface IReaderFactory
{
    IArchiveReader TryCreateReader(DateTime dateTime, Gardalor.NewArchive.SearchTypes searchType);
    IArchiveReader TryCreateReader(ArchiveFileEntry file);
    IArchiveReader TryCreateNextReader(ArchiveFileEntry file);
    IArchiveReader TryCreatePrevReader(ArchiveFileEntry file);
}
