/// <summary>
/// Counts media, checks whether media is present, and maps a media description to its track.
/// </summary>
internal interface IMediaDescriptionCatalog
{
	int GetCount();

	MediaTrack GetTrack(MediaDescription description);

	bool HasMedia(MediaDescription description);
}
