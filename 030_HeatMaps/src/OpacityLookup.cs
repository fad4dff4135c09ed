using HeatMaps.Logic;

/// <summary>
/// The opacity (0..1) with which a heat-map image draws its coloured pixels, by named level.
/// </summary>
public static class OpacityLookup
{
    public static double GetOpacity(OpacityTypes type)
    {
        switch (type)
        {
            case OpacityTypes.Low:
                return 0.3;
            case OpacityTypes.High:
                return 0.8;
            default:
                return 0.55;
        }
    }

    /// <summary>The same as GetOpacity (the name the report's settings use).</summary>
    public static double HMOpacity(OpacityTypes type)
    {
        return GetOpacity(type);
    }
}
