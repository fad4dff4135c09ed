using Gardalor.NewArchive;

/// <summary>
/// Gives the archive type used for new drives.
/// </summary>
internal interface IArchiveTypeProvider
{
    //
    // Summary:
    //     получить тип архива
    ArchiveTypes GetArchiveType();
}
