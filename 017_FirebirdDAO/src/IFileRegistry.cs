/// <summary>
/// Activates, validates and removes archive files, steps to neighbouring files, sets file sizes and
/// reads a drive's earliest file time.
/// </summary>
interface IFileRegistry{
    void ActivateFile (ArchiveFile file);
    void Remove (ArchiveFile file);
    ArchiveFile GetNextFile (ArchiveFile file);
    ArchiveFile GetPrevFile (ArchiveFile file);
    bool IsValid (ArchiveFile file);
    void SetFileSize (ArchiveFile file, long size);
    bool TryGetMinFileTime (System.Guid driveId, out System.DateTime time);
}
