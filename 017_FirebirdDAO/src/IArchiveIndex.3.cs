/*
 * Declares the contract of an index of archive file entries. It covers adding, updating and
 * removing entries and clearing everything or one part. Lookups go by part, date-time, start id,
 * neighbour or date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal interface IArchiveIndex
{
    ArchiveFileEntry GetFileByRecord(ArchivePart part);
    List<ArchiveFileEntry> GetFilesByRange(long startId, List<IDriveFileRepository> repositories);
    void RemoveFile(ArchiveFileEntry file);
    void AddFile(ArchiveFileEntry file);
    void UpdateFile(ArchiveFileEntry file, long length);
    ArchiveFileEntry FindFile(ArchivePart part, DateTime dateTime, Gardalor.NewArchive.SearchTypes searchType);
    ArchiveFileEntry GetNextFile(ArchiveFileEntry file);
    ArchiveFileEntry GetPrevFile(ArchiveFileEntry file);
    IEnumerable<MediaBlock> GetAllFileEntries();
    List<ArchiveFileEntry> GetAllFiles();
    List<Gardalor.NewArchive.RecordFragment> GetRecordFragments(ArchivePart part, DateTime dateTime);
    List<Gardalor.Archiving.ArchiveDateTimeInterval> GetDateTimeIntervals(ArchivePart part, DateTime from, DateTime to);
    void ClearIndex();
    void RemovePart(ArchivePart part);
    /// <summary>
    /// Both date lookups report success through the returned bool and pass the date out separately.
    /// </summary>
    bool TryGetRecordDate(Guid recordId, out DateTime date);
    bool TryGetFileDate(ArchivePart part, out DateTime date);
}
