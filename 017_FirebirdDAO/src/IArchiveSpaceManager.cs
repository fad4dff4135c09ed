/// <summary>
/// Checks whether space can be freed, frees space per drive reporting deleted bytes, prunes by
/// depth in days, and reads minimum archive times.
/// </summary>
internal interface IArchiveSpaceManager
{
	bool CanFreeSpace();

	bool TryFreeSpace(System.Guid driveId, out long deletedBytes);

	void DeleteFilesByMaxDeepness(double maxDeepnessInDays);

	bool TryGetMinArchiveTime(System.Guid driveId, out System.DateTime result);
}
