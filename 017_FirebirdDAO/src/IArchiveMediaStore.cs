/*
 * Keeps a list of media descriptions for each drive, which can be added to, removed from and read.
 */
using System;
using System.Collections.ObjectModel;

internal interface IArchiveMediaStore
{
    void AddMedia(Guid driveId, MediaDescription mediaDescription);
    void RemoveMedia(Guid driveId, MediaDescription mediaDescription);
    ReadOnlyCollection<MediaDescription> GetMediaList(Guid driveId);
}
