/*
 * A disposable reader for one archive file that opens time-positioned sessions and returns the
 * file's links.
 */
using System;
using Gardalor.NewArchive;

internal interface IFileReader : IDisposable
{
    ArchiveFile File { get; }
    IArchiveSession CreateSession(DateTime time, SearchTypes searchType, bool forward);
    FileLink GetFileLinks();
}
