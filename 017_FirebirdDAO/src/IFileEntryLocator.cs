/// <summary>
/// Finds the archive record that belongs to an archive part.
/// </summary>
internal interface IFileEntryLocator
{
	ArchiveRecord FindEntry(ArchivePart part);
}
