/// <summary>
/// Moves from an archive file to the next or previous one, attaches links, sets sizes, removes
/// files and flushes, and reads archive depth and a drive's earliest file time.
/// </summary>
interface IArchiveIndexStore{
    ArchiveFile GetNextFile (ArchiveFile file);
    ArchiveFile GetPrevFile (ArchiveFile file);
    void AttachFileLinks (ArchiveFile file);
    void Flush ();
    void Remove (ArchiveFile file);
    double GetArchiveDepth (System.DateTime time);
    void SetFileSize (ArchiveFile file, long size);
    bool TryGetMinFileTime (System.Guid driveId, out System.DateTime time);
}
