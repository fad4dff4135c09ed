/*
 * Declares a disposable, configurable contract for retrieving bitmaps by Guid and reporting a
 * per-id status map.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

public interface IBitmapCache : IDisposable
{
    Bitmap GetBitmap(Guid id);
    Bitmap LoadBitmapByRef(ref Guid id);
    Bitmap FetchBitmap(Guid id);
    Dictionary<Guid, bool> GetStatusMap();
    void Configure(CacheOptions options);
}
