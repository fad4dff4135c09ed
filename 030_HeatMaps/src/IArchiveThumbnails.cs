/*
 * Contract for thumbnails and previews by Guid, a boolean state per Guid, and applying archive
 * updates; implementations are disposable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

public interface IArchiveThumbnails : IDisposable
{
    Bitmap GetThumbnail(Guid id);

    Bitmap GetCurrentThumbnail(ref Guid id);

    Bitmap GetPreview(Guid id);

    Dictionary<Guid, bool> GetThumbnailStates();

    void ProcessUpdate(ArchiveUpdate update);
}
