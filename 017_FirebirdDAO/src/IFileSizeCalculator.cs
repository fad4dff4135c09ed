/// <summary>
/// Computes a file size for a segment using a drive file repository.
/// </summary>
internal interface IFileSizeCalculator
{
	long CalculateFileSize(ArchiveSegment segment, IDriveFileRepository repository);
}
