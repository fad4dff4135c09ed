/// <summary>
/// Reports every optional capability as available: each of the five Supports methods returns true
/// unconditionally, with no state or configuration consulted.
/// </summary>
public class FeatureFlags : Gardalor.IService, IFeatureFlags {
    public FeatureFlags() {
    }

    public bool SupportsTrialMode() {
        return true;
    }

    public bool SupportsOffline() {
        return true;
    }

    public bool SupportsAutoUpdate() {
        return true;
    }

    public bool SupportsProxy() {
        return true;
    }

    public bool SupportsDeltaUpdates() {
        return true;
    }
}
