/*
 * Declares a replication archive provider that raises events when availability changes, when
 * server ids are added or removed, and when the single-server config changes, and that exposes an
 * archive catalog plus license and server-state operations.
 */
using System;
using Gardalor;
using Gardalor.Common;
using Gardalor.ConfigProviding;

public interface IArchiveReplicationSource : IReplicationArchiveProvider
{
    event Action<AvailabilityStatus> AvailabilityChanged;

    event Action<Guid> ServerAdded;

    event Action<Guid> ServerRemoved;

    event Action<SingleServerConfig> SingleServerConfigChanged;

    IReplicationArchiveCatalog ArchiveProvider { get; }

    void SaveLicenseParams(global::Gardalor.Config.LicParams licParams);

    void SetServerState(global::Gardalor.ServerStates state);

    bool IsLicenseParamsIncorrect(global::Gardalor.Config.LicParams licParams);
}
