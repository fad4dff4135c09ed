/// <summary>
/// Steps to the neighbouring file on either side of the given file.
/// </summary>
internal interface IFileNavigator
{
    ArchiveFile TryFindNextFile(ArchiveFile file); // Метод поиска следующего файла
    ArchiveFile TryFindPrevFile(ArchiveFile file); // Метод поиска предыдущего файла
}
