/*
 * The storage layer behind the archive. It opens read and write streams by record, segment or
 * storage unit, and each write stream is given a target length when opened. It also validates
 * records and files, reports free space, and enumerates drives, archive types, slots and file ids.
 */
using System;
using System.Collections.Generic;
using Gardalor.NewArchive;

internal interface IArchiveStorage
{
    DateTime GetRecordTime(ArchiveRecord record);
    IArchiveReadStream OpenRead(ArchiveRecord record);
    IArchiveReadStream OpenReadByRecord(ArchiveSegment segment);
    IArchiveWriteStream OpenWrite(ArchiveRecord record, long length, bool create);
    IArchiveWriteStream OpenWriteByRecord(ArchiveSegment segment, long length);
    IArchiveWriteStream OpenWriteByFile(StorageUnit unit, long length);
    bool TryCheckExists(ArchiveRecord record, out bool exists);
    bool IsRecordValid(ArchiveSegment segment);
    bool IsFileValid(StorageUnit unit);
    bool TryGetFreeSpace(out long freeBytes);
    bool ContainsDriveFile(ArchiveVolumeKey key, Guid fileId);
    IEnumerable<Guid> GetDriveIds();
    IEnumerable<ArchiveTypes> GetArchiveTypes(Guid driveId);
    IEnumerable<ArchiveSlot> GetArchiveParts(Guid driveId, ArchiveTypes archiveType);
    IEnumerable<Guid> GetFileIds(Guid driveId, ArchiveTypes archiveType, ArchiveSlot slot);
    /// <summary>
    /// Enumerates the file ids in a slot, starting from the given file id.
    /// </summary>
    IEnumerable<Guid> GetFileIdsFrom(Guid driveId, ArchiveTypes archiveType, ArchiveSlot slot, Guid fromFileId);
    IEnumerable<Guid> GetAllFileIds();
    IEnumerable<Guid> GetDriveFileIds(Guid driveId);
}
