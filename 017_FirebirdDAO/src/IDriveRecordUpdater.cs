/// <summary>
/// Updates per-drive records: removal, used byte count and last archive time.
/// </summary>
internal interface IDriveRecordUpdater
{
	void RemoveDrive(System.Guid driveId);

	void SetDriveUsed(System.Guid driveId, long usedBytes);

	void SetLastArchiveTime(System.Guid driveId, System.DateTime time);
}
