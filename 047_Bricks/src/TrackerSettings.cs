/// <summary>
/// Bundles the tracker's distance gates, NearPoint and MaxStepLength, with the TrajectoryOptions
/// given to every trajectory it creates.
/// </summary>
public class TrackerSettings
{
    public float NearPoint;
    public float MaxStepLength;
    public TrajectoryOptions Options;
    public TrackerSettings(TrajectoryOptions options, float maxLength, float nearPoint)
    {
        NearPoint = nearPoint;
        MaxStepLength = maxLength;
        Options = options;
    }
}
