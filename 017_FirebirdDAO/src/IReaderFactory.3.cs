/*
 * Creates file readers by time and search type, for a given file, or for the file before or after
 * it.
 */
using System;
using Gardalor.NewArchive;

internal interface IReaderFactory
{
    IFileReader TryCreateReader(DateTime dateTime, SearchTypes searchType);
    IFileReader TryCreateReader(ArchiveFile file);
    IFileReader TryCreateNextReader(ArchiveFile file);
    IFileReader TryCreatePrevReader(ArchiveFile file);
}
