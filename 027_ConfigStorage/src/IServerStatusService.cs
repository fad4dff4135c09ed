/*
 * Extends Gardalor.IService with calls that enable or disable a server by Guid, report
 * availability, and announce a changed single-server config.
 */
using System;
using Gardalor.ConfigProviding;
using Gardalor.Config;

interface IServerStatusService : Gardalor.IService
{
    void DisableServer(System.Guid serverId);
    void EnableServer(System.Guid serverId);
    void ReportAvailability(Gardalor.Common.AvailabilityStatus status);
    void NotifyAboutSingleServerConfigChanged(SingleServerConfig singleServerConfig);
}
