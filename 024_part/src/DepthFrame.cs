/// <summary>
/// Holds a frame's width, height and short pixel samples, set once in the constructor; Pixels
/// returns the same array reference that was passed in.
/// </summary>
public class DepthFrame
{
    private readonly int _width;
    private readonly int _height;
    private readonly short[] _pixels;

    public int Width { get { return this._width; } }
    public int Height { get { return this._height; } }
    public short[] Pixels { get { return this._pixels; } }

    public DepthFrame(int width, int height, short[] pixels)
    {
        this._width = width;
        this._height = height;
        this._pixels = pixels;
    }
}
