/// <summary>
/// Holds left, top, right and bottom double edges, set once, with no check that left ≤ right or top
/// ≤ bottom.
/// </summary>
internal sealed class Extents
{
    private readonly double _left;
    private readonly double _top;
    private readonly double _right;
    private readonly double _bottom;

    public double Left => _left;

    public double Top => _top;

    public double Right => _right;

    public double Bottom => _bottom;

    public Extents(double left, double top, double right, double bottom) { _left = left; _top = top; _right = right; _bottom = bottom; }
}
