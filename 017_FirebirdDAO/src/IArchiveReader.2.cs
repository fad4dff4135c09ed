/*
 * A disposable reader over one archive file entry that reads records from a date-time in either
 * direction.
 */
using System;
using System.IO;
using Gardalor.Archiving;

internal interface IArchiveReader : IDisposable
{
    ArchiveFileEntry File { get; }
    IFrameBatchWriter ReadRecords(DateTime dateTime, Gardalor.NewArchive.SearchTypes searchType, bool forward);
    FileLink GetFileLinks();
}
