/// <summary>
/// Contract for scoring a cluster: a distance from a score, an attempted (optionally forced)
/// assignment into tracking state, and three coefficients.
/// </summary>
public interface IClusterScorer
{
    double CalculateDistance(Cluster cluster, ClusterScore score);

    bool TryAssign(TrackingState state, Cluster cluster, ref ClusterScore score, bool force);

    void GetCoefficients(out double first, out double second, out double third);
}
