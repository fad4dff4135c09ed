using System;
using Gardalor.Config;

/// <summary>The feature flags that the configurator's host hands to its screens.</summary>
[Serializable]
public class DisabledFeaturesInfo : FeaturesInfoForOldLic, IDisabledFeaturesInfo
{
    /// <summary>The server's REST API is there only with a licence.</summary>
    public bool IsRestApiDisabled()
    {
        return HardwareKeyIsDefault();
    }
}
