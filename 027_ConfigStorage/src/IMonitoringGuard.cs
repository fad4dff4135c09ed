using Gardalor;
using Gardalor.Config;

/// <summary>
/// What the server's licence allows the config storage: the REST API (/configure) and the storage itself
/// (while it is locked nothing is stored or reported to the monitoring cloud).
/// </summary>
public interface IMonitoringGuard
{
    bool IsRestApiDisabled();

    bool IsStorageLocked();
}

/// <summary>
/// The guard over the server's licence: the REST API needs a licence (IDisabledFeaturesInfo), and the storage
/// is locked while the server holds none.
/// </summary>
internal class MonitoringGuard : IMonitoringGuard, IService
{
    private readonly IDisabledFeaturesInfo _disabledFeaturesInfo;

    public MonitoringGuard(IDisabledFeaturesInfo disabledFeaturesInfo)
    {
        _disabledFeaturesInfo = disabledFeaturesInfo;
    }

    public bool IsRestApiDisabled()
    {
        return _disabledFeaturesInfo.IsRestApiDisabled();
    }

    public bool IsStorageLocked()
    {
        return ServerContext.LicenseParameters == null;
    }
}
