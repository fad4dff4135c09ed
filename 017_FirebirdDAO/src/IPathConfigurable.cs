/// <summary>
/// Accepts the archive path and the description path as separate string settings.
/// </summary>
internal interface IPathConfigurable
{
	void SetArchivePath(string path);

	void SetDescriptionPath(string path);
}
