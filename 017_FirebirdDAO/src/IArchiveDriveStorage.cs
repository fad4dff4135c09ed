/*
 * Contract for the storage under archive drives: timestamps, read and write streams and lock
 * checks for single files, plus queries that list drives, archive types and file infos and find
 * drives by type and file.
 */
using System;
using System.Collections.Generic;
using Gardalor.NewArchive;

internal interface IArchiveDriveStorage
{
    DateTime GetTimestamp(ArchiveFileHandle p0);
    IArchiveReadStream OpenRead(ArchiveFileHandle p0);
    IArchiveReadStream OpenRead(ArchiveReadFile p0);
    IArchiveWriteStream OpenWrite(ArchiveFileHandle p0, long p1, bool p2);
    IArchiveWriteStream OpenWrite(ArchiveReadFile p0, long p1);
    IArchiveWriteStream OpenWrite(ArchiveDataFile p0, long p1);
    /// <summary>
    /// Returns a bool alongside an out bool, so a failed check can be told apart from the lock
    /// state.
    /// </summary>
    bool TryIsLocked(ArchiveFileHandle p0, out bool p1);
    bool Exists(ArchiveReadFile p0);
    bool CanRead(ArchiveDataFile p0);
    bool TryGetTotalSize(out long p0);
    bool IsOwnedBy(ArchiveKey p0, Guid p1);
    IEnumerable<Guid> GetDriveIds();
    IEnumerable<ArchiveTypes> GetArchiveTypes(Guid p0);
    IEnumerable<ArchiveFileInfo> GetFileInfos(Guid p0, ArchiveTypes p1);
    IEnumerable<Guid> FindDrives(Guid p0, ArchiveTypes p1, ArchiveFileInfo p2);
    IEnumerable<Guid> FindNextDrives(Guid p0, ArchiveTypes p1, ArchiveFileInfo p2, Guid p3);
    IEnumerable<Guid> GetAllDriveIds();
    IEnumerable<Guid> GetRelatedDrives(Guid p0);
}
