/// <summary>
/// Pairs a cluster with a numeric weight.
/// </summary>
public struct WeightedCluster
{
    public Cluster Cluster;

    public double Weight;
}
