/// <summary>
/// Loads the set of links that belongs to one archive file.
/// </summary>
internal interface IFileLinkLoader
{
    //
    // Summary:
    //     получить список ссылок для файла
    FileLinks LoadFileLinks( ArchiveFile file );
}
