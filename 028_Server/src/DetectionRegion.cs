using System.Drawing;

/// <summary>
/// A region of a frame where a person may be: its box in pixels (of the image it was found on, until it is scaled).
/// </summary>
internal sealed class DetectionRegion
{
    public DetectionRegion(Rectangle bounds)
    {
        Bounds = bounds;
    }

    public Rectangle Bounds { get; set; }

    public int GetLeft() => Bounds.Left;

    public int GetTop() => Bounds.Top;

    public int GetWidth() => Bounds.Width;

    public int GetHeight() => Bounds.Height;
}
