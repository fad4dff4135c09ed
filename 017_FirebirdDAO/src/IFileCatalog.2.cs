/// <summary>
/// Catalog of archive files across drives. It finds a file by drive reference or by time with a
/// search type, steps to the next or previous file, lists the drives and all files, and returns the
/// record fragments for a time and the time intervals between two times. Its maintenance members
/// remove files, delete a drive's file data, attach links, set sizes and compact the catalog, and
/// FindFiles takes a byte offset and a list of indexes. The two Try methods pass out a drive's
/// earliest file time or the file time of a drive reference.
/// </summary>
interface IFileCatalog{
    ArchiveFile GetFile (DriveReference drive);
    System.Collections.Generic.List<ArchiveFile> FindFiles (long offsetBytes, System.Collections.Generic.List<IArchiveIndex> drivesInfo);
    void RemoveFile (ArchiveFile file);
    void AttachFileLinks (ArchiveFile file);
    void SetFileSize (ArchiveFile file, long size);
    ArchiveFile FindFileByTime (DriveReference drive, System.DateTime time, Gardalor.NewArchive.SearchTypes searchType);
    ArchiveFile GetNextFile (ArchiveFile file);
    ArchiveFile GetPrevFile (ArchiveFile file);
    System.Collections.Generic.IEnumerable<DriveInfoEntry> GetDrives ();
    System.Collections.Generic.List<ArchiveFile> GetAllFiles ();
    System.Collections.Generic.List<Gardalor.NewArchive.RecordFragment> GetRecordFragments (DriveReference drive, System.DateTime time);
    System.Collections.Generic.List<Gardalor.Archiving.ArchiveDateTimeInterval> GetTimeIntervals (DriveReference drive, System.DateTime from, System.DateTime to);
    void Compact ();
    void DeleteFileData (DriveReference drive);
    bool TryGetMinFileTime (System.Guid driveId, out System.DateTime time);
    bool TryGetFileTime (DriveReference drive, out System.DateTime time);
}
