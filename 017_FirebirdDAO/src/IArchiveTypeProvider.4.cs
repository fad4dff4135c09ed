using Gardalor.NewArchive;

/// Свойство типа медиаархива
internal interface IArchiveTypeProvider
{ // Метод
    /// <summary>
    /// Returns the archive type of this media archive.
    /// </summary>
    ArchiveTypes GetArchiveType(); // Метод получения типа
}
