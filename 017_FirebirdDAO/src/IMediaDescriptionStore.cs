/*
 * Sets, updates and lists MediaDescription entries per drive Guid; the list is returned as a
 * ReadOnlyCollection.
 */
using System;
using System.Collections.ObjectModel;

internal interface IMediaDescriptionStore
{
    void SetMediaDescription( Guid driveId, MediaDescription description );

    void UpdateMediaDescription( Guid driveId, MediaDescription description );

    ReadOnlyCollection<MediaDescription> GetMediaDescriptions( Guid driveId );
}
