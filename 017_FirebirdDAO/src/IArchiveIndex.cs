/// <summary>
/// Archive index addressed three ways: by stream key, by locator and by id key. It opens streams
/// for reading, creates writable streams of a given size (the stream-key overload can overwrite an
/// existing one), and reports timestamps, dirty flags and the record count, the last two through a
/// bool result and an out value. It also tests whether a record, an entry or a drive exists. The
/// enumeration members take more arguments at each step, so a caller can walk drive ids, then
/// archive types for a drive, then record keys for a type, then record ids for a key; FindRecordIds
/// narrows this by one more Guid, while GetAllIds and GetIdsForDrive list ids without the nesting.
/// </summary>
interface IArchiveIndex{
    System.DateTime GetTimeStamp (ArchiveStreamKey key);
    IArchiveStream OpenStream (ArchiveStreamKey key);
    IArchiveStream OpenStream (ArchiveLocator locator);
    IStreamWriter CreateStream (ArchiveStreamKey key, long size, bool overwrite);
    IStreamWriter CreateStream (ArchiveLocator locator, long size);
    IStreamWriter CreateStream (ArchiveIdKey idKey, long size);
    bool TryGetDirty (ArchiveStreamKey key, out bool isDirty);
    bool HasRecord (ArchiveLocator locator);
    bool HasEntry (ArchiveIdKey idKey);
    bool TryGetCount (out long count);
    bool ContainsDrive (DriveReference drive, System.Guid driveId);
    System.Collections.Generic.IEnumerable<System.Guid> GetDriveIds ();
    System.Collections.Generic.IEnumerable<Gardalor.NewArchive.ArchiveTypes> GetArchiveTypes (System.Guid driveId);
    System.Collections.Generic.IEnumerable<ArchiveRecordKey> GetRecordKeys (System.Guid driveId, Gardalor.NewArchive.ArchiveTypes archiveType);
    System.Collections.Generic.IEnumerable<System.Guid> GetRecordIds (System.Guid driveId, Gardalor.NewArchive.ArchiveTypes archiveType, ArchiveRecordKey recordKey);
    System.Collections.Generic.IEnumerable<System.Guid> FindRecordIds (System.Guid driveId, Gardalor.NewArchive.ArchiveTypes archiveType, ArchiveRecordKey recordKey, System.Guid id);
    System.Collections.Generic.IEnumerable<System.Guid> GetAllIds ();
    System.Collections.Generic.IEnumerable<System.Guid> GetIdsForDrive (System.Guid driveId);
}
