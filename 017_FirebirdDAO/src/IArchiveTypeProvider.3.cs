/// <summary>
/// Returns one archive type value from a single parameterless call.
/// </summary>
internal interface IArchiveTypeProvider
{
	Gardalor.NewArchive.ArchiveTypes GetArchiveType();
}
