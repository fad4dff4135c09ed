/*
 * Implements IFeatureFlags with all five flags fixed at true, so nothing at runtime can switch one
 * off.
 */
using System.Data.SqlClient;
using System.Data.OleDb;
using Gardalor;
using Gardalor.Base.ApiModels;

public class FeatureFlags : IService, IFeatureFlags {
    public bool IsAutoUpdateEnabled() {
        return true;
    }
    public bool IsBackgroundCheckEnabled() {
        return true;
    }
    public bool IsSilentInstallAllowed() {
        return true;
    }
    public bool IsRollbackAllowed() {
        return true;
    }
    /// <summary>
    /// No configuration is consulted here either.
    /// </summary>
    public bool IsTelemetryEnabled() {
        return true;
    }
}
