/// <summary>
/// Holds parallel X and Y coordinate arrays together with row and column counts.
/// </summary>
public struct CoordinateSet
{
    public double[] Xs;

    public double[] Ys;

    public int Rows;

    public int Columns;
}
