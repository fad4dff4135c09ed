/*
 * Disposable reader over an ArchiveFile that seeks by time and returns file links.
 */
using System;
using Gardalor.NewArchive;

internal interface IArchiveReader : IDisposable
{
    ArchiveFile CurrentFile { get; }

    IRecordSession SeekTo( DateTime dateTime, SearchTypes searchType, bool forcedFramePosition );

    FileLinks GetFileLinks();
}
