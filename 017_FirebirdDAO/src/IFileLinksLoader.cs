/// <summary>
/// Loads the file links for a given archive file.
/// </summary>
interface IFileLinksLoader{
    FileLinks LoadFileLinks (ArchiveFile @file);
}
