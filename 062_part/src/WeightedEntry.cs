/// <summary>
/// Pairs a cluster item with a double-precision weight.
/// </summary>
public struct WeightedEntry
{
	public ClusterItem Item;
	public double Weight;
}
