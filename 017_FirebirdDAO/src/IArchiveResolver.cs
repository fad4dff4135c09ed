/// <summary>
/// Maps a location key to an archive location, one key per call.
/// </summary>
internal interface IArchiveResolver
{
	ArchiveLocation ResolveLocation(LocationKey key);
}
