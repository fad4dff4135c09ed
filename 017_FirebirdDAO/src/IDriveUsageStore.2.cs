/// <summary>
/// Gets and sets used bytes per drive Guid, with a separate flush.
/// </summary>
internal interface IDriveUsageStore
{
	long GetUsedBytes(System.Guid driveId);

	void SetUsedBytes(System.Guid driveId, long usedBytes);

	void Flush();
}
