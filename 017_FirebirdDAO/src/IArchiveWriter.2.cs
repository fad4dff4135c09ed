/// <summary>
/// Writes archive files by appending or replacing them, saves or flushes the index together with
/// file links, and saves unwritten frames as records. It also finds an archive by stream key and
/// terminates with a wait limit in milliseconds.
/// </summary>
interface IArchiveWriter{
    void AppendFile (ArchiveFile file);
    void ReplaceFile (ArchiveFile file);
    bool TerminateAndWait (int waitMs);
    bool TrySaveArchiveIndex (ArchiveIndexData index, FileLinks[] fileLinkses);
    bool TryFindArchive (ArchiveStreamKey key, out ArchiveLocator locator);
    void FlushIndex ();
    void SaveRecords (System.Collections.Generic.List<Gardalor.NewArchive.ValueWithTime<ArchiveFile>> notWrittenFrames, System.Collections.Generic.List<FileLinks> fileLinks, ArchiveIndexData index);
}
