/*
 * Declares a lookup over archive files keyed by volume. It supports stepping to the neighbouring
 * file, searching by date, and listing drives, files, record fragments and time intervals. Entries
 * can be added, removed, resized or cleared, either per drive or all at once. It also reports
 * minimum times per drive or per volume through out parameters.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.NewArchive;

internal interface IArchiveFileLocator
{
    ArchiveFile FindFirst(ArchiveVolumeKey key);
    List<ArchiveFile> FindFiles(long bytes, List<IArchiveStorage> storages);
    void RemoveFile(ArchiveFile file);
    void AddFile(ArchiveFile file);
    void SetSize(ArchiveFile file, long size);
    ArchiveFile FindByDate(ArchiveVolumeKey key, DateTime time, SearchTypes searchType);
    ArchiveFile GetNextFile(ArchiveFile file);
    ArchiveFile GetPrevFile(ArchiveFile file);
    IEnumerable<ArchiveEntryRef> GetDrives();
    List<ArchiveFile> GetAllFiles();
    List<RecordFragment> GetRecordFragments(ArchiveVolumeKey key, DateTime time);
    List<ArchiveDateTimeInterval> GetTimeIntervals(ArchiveVolumeKey key, DateTime from, DateTime to);
    void Clear();
    void ClearDrive(ArchiveVolumeKey key);
    bool TryGetMinTime(Guid driveId, out DateTime minTime);
    bool TryGetMinVolumeTime(ArchiveVolumeKey key, out DateTime minTime);
}
