/// <summary>
/// Supplies one archive type value through a parameterless method.
/// </summary>
interface IArchiveTypeProvider{
    Gardalor.NewArchive.ArchiveTypes GetArchiveType ();
}
