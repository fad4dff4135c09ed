/// <summary>
/// Each method returns null when no neighbouring file is found.
/// </summary>
internal interface IFileNavigator
{
    //
    // Summary:
    //     пытается инициализировать последующий файл для записи
    ArchiveFile TryFindNextFile( ArchiveFile file );

    //
    // Summary:
    //     пытается инициализировать предыдущий файл для записи
    ArchiveFile TryFindPrevFile( ArchiveFile file );
}
