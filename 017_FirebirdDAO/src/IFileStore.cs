/*
 * Declares storage for archive file entries: adding, updating the length, deleting, clearing,
 * stepping to neighbours and mapping a date-time to an offset.
 */
using System;

internal interface IFileStore
{
    ArchiveFileEntry GetPreviousFile(ArchiveFileEntry file);
    ArchiveFileEntry GetNextFile(ArchiveFileEntry file);
    void AddFile(ArchiveFileEntry file);
    void Clear();
    void DeleteFile(ArchiveFileEntry file);
    double GetFileOffset(DateTime dateTime);
    void UpdateFile(ArchiveFileEntry file, long length);
    bool TryGetRecordDate(Guid recordId, out DateTime date);
}
