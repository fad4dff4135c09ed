/// <summary>
/// Archive file storage across drives. It reads file times and flags by entry reference, opens
/// buffered readers by entry reference or file, and opens blob writers of a given size for an
/// entry, a file or a drive. It also answers presence and deletability checks, reads free space
/// try-style, and enumerates drive ids, archive types per drive and file entries per drive and
/// type. File ids can be listed in full, per drive, per key, or after a given id.
/// </summary>
internal interface IDriveFileRepository
{
	System.DateTime GetFileTime(ArchiveEntryRef entry);

	IBufferedReader OpenReader(ArchiveEntryRef entry);

	IBufferedReader OpenReader(ArchiveFile file);

	IBlobStream OpenWriter(ArchiveEntryRef entry, long size, bool flag);

	IBlobStream OpenWriter(ArchiveFile file, long size);

	IBlobStream OpenWriter(DriveEntry drive, long size);

	bool TryGetFileFlag(ArchiveEntryRef entry, out bool flag);

	bool HasFile(ArchiveFile file);

	bool CanDeleteFile(DriveEntry drive);

	bool TryGetFreeSpace(out long freeBytes);

	bool ContainsFile(ArchivePart part, System.Guid fileId);

	System.Collections.Generic.IEnumerable<System.Guid> GetDriveIdList();

	System.Collections.Generic.IEnumerable<Gardalor.NewArchive.ArchiveTypes> GetArchiveTypes(System.Guid driveId);

	System.Collections.Generic.IEnumerable<DriveArchiveKey> GetFileEntries(System.Guid driveId, Gardalor.NewArchive.ArchiveTypes type);

	System.Collections.Generic.IEnumerable<System.Guid> GetFileIds(System.Guid driveId, Gardalor.NewArchive.ArchiveTypes type, DriveArchiveKey key);

	System.Collections.Generic.IEnumerable<System.Guid> GetFileIdsAfter(System.Guid driveId, Gardalor.NewArchive.ArchiveTypes type, DriveArchiveKey key, System.Guid afterId);

	System.Collections.Generic.IEnumerable<System.Guid> GetAllFileIds();

	System.Collections.Generic.IEnumerable<System.Guid> GetFileIdsForDrive(System.Guid driveId);
}
