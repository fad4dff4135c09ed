/// <summary>
/// Adds archive entries per drive, looks them up by media or by drive, lists a media's fragments,
/// and gets or sets a cursor.
/// </summary>
interface IArchiveFileStore{
    void AddFile (DriveReference drive, ArchiveEntry entry);
    bool TryGetFile (MediaDescription media, out ArchiveEntry entry);
    bool TryGetFile (DriveReference drive, out ArchiveEntry entry);
    System.Collections.Generic.List<ArchiveFragment> GetFileList (MediaDescription media);
    ArchiveCursor GetCursor ();
    void SetCursor (ArchiveCursor cursor);
}
