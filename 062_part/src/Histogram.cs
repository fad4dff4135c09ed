/// <summary>
/// Holds paired X and Y value arrays with a start offset and length.
/// </summary>
public struct Histogram
{
	public double[] XValues;
	public double[] YValues;
	public int Start;
	public int Length;
}
