using System;
using System.Drawing;

/// <summary>
/// One layer of a picture built as a chain: each layer draws its own bitmap (kept until invalidated) at its bounds
/// over the picture of the layer beneath it (GetNext). A backdrop layer gives a transparent canvas instead of its
/// picture when only the overlay is asked for.
/// </summary>
public abstract class BitmapPanelBase : IDisposable
{
    /// <summary>The layer beneath this one; null for the bottom layer.</summary>
    protected BitmapPanelBase BaseProvider;

    /// <summary>This layer's own picture, drawn by InvalidateInner.</summary>
    protected Bitmap _cachedValue;

    /// <summary>Set when the layer's own picture must be drawn again before the next render.</summary>
    protected bool _invalidated = true;

    /// <summary>The size of the picture beneath this layer (empty for the bottom layer), known before InvalidateInner.</summary>
    protected Size PictureSize { get; private set; }

    /// <summary>Where this layer's picture is drawn on the composed one; empty: over the whole picture beneath.</summary>
    protected abstract Rectangle RenderBounds { get; }

    /// <summary>Draws _cachedValue and clears _invalidated.</summary>
    protected abstract void InvalidateInner();

    /// <summary>A backdrop (the camera's picture, a plain colour) is left out of an overlay-only render.</summary>
    protected virtual bool IsBackdrop => false;

    public BitmapPanelBase GetNext()
    {
        return BaseProvider;
    }

    public void SetNext(BitmapPanelBase next)
    {
        BaseProvider = next;
    }

    /// <summary>The picture of the chain from this layer down, as a new bitmap that the caller disposes.</summary>
    public Bitmap Render(bool onlyOverlay)
    {
        var under = BaseProvider?.Render(onlyOverlay);
        PictureSize = under?.Size ?? Size.Empty;
        if (_invalidated || _cachedValue == null)
            InvalidateInner();
        var bounds = RenderBounds;
        if (bounds.IsEmpty)
            bounds = new Rectangle(Point.Empty, PictureSize);
        var result = under ?? new Bitmap(Math.Max(1, bounds.Right), Math.Max(1, bounds.Bottom));
        if (_cachedValue != null && !(onlyOverlay && IsBackdrop))
        {
            using (var g = Graphics.FromImage(result))
                g.DrawImage(_cachedValue, bounds);
        }
        return result;
    }

    public virtual void Dispose()
    {
        _cachedValue?.Dispose();
        _cachedValue = null;
    }
}
