/// <summary>
/// Merge settings for Trajectory.AddNode: the on/off switch, the node count that must be exceeded,
/// and the distance limit.
/// </summary>
public class TrajectoryOptions
{
    public float MergeDistance;
    public bool EnableMerge;
    public int MinNodesToMerge;
    public TrajectoryOptions(bool enableMerge, int minNodesToMerge, float mergeDistance)
    {
        EnableMerge = enableMerge;
        MinNodesToMerge = minNodesToMerge;
        MergeDistance = mergeDistance;
    }
}
