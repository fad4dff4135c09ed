/*
 * Contract for masking a pixel buffer against a cluster set within an area, weighting points per
 * cluster, matching pixels and removing clusters.
 */
using System.Drawing;

public interface IMaskProcessor
{
    void ApplyMask(byte[] pixels, int width, int height, int stride, IClusterSet clusters, Rectangle area);

    double ComputeWeight(int x, int y, Cluster cluster);

    bool TryMatch(byte[] pixels, Cluster cluster);

    void RemoveCluster(Cluster cluster);
}
