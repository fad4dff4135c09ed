/// <summary>
/// Returns the archive fragment index for a given drive reference.
/// </summary>
interface IPartSource{
    ArchiveFragment GetFileIndex (DriveReference drive);
}
