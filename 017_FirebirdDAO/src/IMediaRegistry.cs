/*
 * Adds and removes media descriptions per Guid and lists them as a read-only collection.
 */
using System;
using System.Collections.ObjectModel;

internal interface IMediaRegistry
{
    void AddMedia(Guid p0, MediaDescription p1);
    void RemoveMedia(Guid p0, MediaDescription p1);
    ReadOnlyCollection<MediaDescription> GetMedia(Guid p0);
}
