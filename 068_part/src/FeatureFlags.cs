/*
 * Reports feature switches that are all off: each property returns false without reading the
 * registry or any other state.
 */
using Microsoft.Win32;
using System.Windows;

public class FeatureFlags : Gardalor.IService, IFeatureFlags
{
    public bool IsLegacyModeEnabled { get { return false; } }
    public bool IsSilentInstall { get { return false; } }
    public bool IsRebootRequired { get { return false; } }
    public bool IsUpdateCheckDisabled { get { return false; } }
    public bool IsOfflineMode { get { return false; } }
}
