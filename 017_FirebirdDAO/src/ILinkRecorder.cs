/// <summary>
/// Records the file link that belongs to an archive file entry.
/// </summary>
internal interface ILinkRecorder
{
	void RecordFileLink(ArchiveFileEntry file, FileLink link);
}
