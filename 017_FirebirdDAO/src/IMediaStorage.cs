/// <summary>
/// Adds and removes media descriptions for each drive Guid, and returns a drive's media as a
/// read-only collection.
/// </summary>
interface IMediaStorage{
    void AddMedia (System.Guid driveId, MediaDescription media);
    void RemoveMedia (System.Guid driveId, MediaDescription media);
    System.Collections.ObjectModel.ReadOnlyCollection<MediaDescription> GetMediaList (System.Guid driveId);
}
