/// <summary>
/// Counts media and gives media info or membership by description.
/// </summary>
internal interface IMediaCatalog
{
    int GetMediaCount();
    MediaInfo GetMediaInfo(MediaDescription mediaDescription);
    bool ContainsMedia(MediaDescription mediaDescription);
}
