/*
 * Implements the thumbnail interface by building one ThumbnailStore from the events reader and
 * config reader, then forwarding every call to it unchanged, disposal included, so any caching or
 * update handling lives in the store.
 */
using Gardalor;
using Gardalor.Archiving;
using HeatMaps.Logic;
using System;
using System.Collections.Generic;
using System.Drawing;

public class ArchiveThumbnails : IArchiveThumbnails
{
    private readonly ThumbnailStore _store;

    public ArchiveThumbnails(IArchiveEventsReader eventsReader, IPluginsConfigReader configReader)
    {
        _store = new ThumbnailStore(eventsReader, configReader);
    }

    public void Dispose()
    {
        _store.Dispose();
    }

    public Bitmap GetThumbnail(Guid id)
    {
        return _store.GetThumbnail(id);
    }

    /// <summary>
    /// The id is passed by reference so the store can write a different id back to the caller.
    /// </summary>
    public Bitmap GetCurrentThumbnail(ref Guid id)
    {
        return _store.GetCurrentThumbnail(ref id);
    }

    public Bitmap GetPreview(Guid id)
    {
        return _store.GetPreview(id);
    }

    public Dictionary<Guid, bool> GetThumbnailStates()
    {
        return _store.GetThumbnailStates();
    }

    public void ProcessUpdate(ArchiveUpdate update)
    {
        _store.ProcessUpdate(update);
    }
}
