/*
 * Contract for getting heat map bitmaps by Guid, reading a flag for each Guid, and requesting a
 * refresh; implementers are also disposable.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

public interface IHeatMapProvider : IDisposable
{
    #region public methods

    Bitmap GetHeatMap(System.Guid id);
    Bitmap GetHeatMap(ref System.Guid id);
    Bitmap GetHeatMapImage(Guid id);
    Dictionary<Guid, bool> GetGenerationStatus();

    void Refresh(RefreshRequest request);

    #endregion public methods
}
