/// <summary>
/// Pairs X and Y coordinate arrays with Start and Length integers.
/// </summary>
public struct PointSeries
{
	public double[] Xs;
	public double[] Ys;
	public int Start;
	public int Length;
}
