/*
 * Write side of the archive. It registers and unregisters files, saves indexes with their file
 * links, turns marks into cursors, flushes, and terminates within a wait limit.
 */
using System.Collections.Generic;
using Gardalor.NewArchive;

internal interface IArchiveWriter
{
    void RegisterFile( ArchiveFile file );

    void UnregisterFile( ArchiveFile file );

    bool TerminateAndWait( int waitMs );

    /// <summary>
    /// Takes one index and an array of FileLinks, and returns a bool for success.
    /// </summary>
    bool TrySaveArchiveIndex( ArchiveIndex index, FileLinks[] fileLinkses );

    bool TryGetCursor( ArchiveMark mark, out ArchiveCursor cursor );

    void Flush();

    //
    // Summary:
    //     выбрасывает список файлов в архивный поток
    void FlushFiles( List<ValueWithTime<ArchiveFile>> arhiveFiles, List<FileLinks> fileLinksArray, ArchiveIndex indexInfo );
}
