using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.Config;

internal class ClientInfoCollector
{
    private readonly ServerProvidingService _serverProvidingService;

    public ClientInfoCollector(ServerProvidingService serverProvidingService)
    {
        if (serverProvidingService == null)
        {
            throw new ArgumentNullException("serverProvidingService");
        }
        _serverProvidingService = serverProvidingService;
    }

    public IEnumerable<ClientConnectionInfo> GetClientConnections()
    {
        var circleRequestProcessorS = GetInfoChannelProcessors()
            .ToList();
        var processorIsActiveAndHasChannelIdS = new List<ClientConnectionInfo>();
        foreach (var circleRequestProcessor in circleRequestProcessorS)
        {
            ClientSessionData clientData = circleRequestProcessor?.ClientData;
            // A session whose monitor id is still Guid.Empty is skipped, so only sessions with an
            // assigned monitor reach the result.
            if (clientData == null || clientData.MonitorId == Guid.Empty)
            {
                continue;
            }

            ClientConnectionInfo item = new ClientConnectionInfo(
                ResolveClientAddress(clientData.IpAddress),
                clientData.ClientDescription,
                ((InfoChannelClient)(object)circleRequestProcessor).UserName,
                ((InfoChannelClient)(object)circleRequestProcessor).ProcssorId,
                clientData.MonitorId,
                circleRequestProcessor.User);
            processorIsActiveAndHasChannelIdS.Add(item);
        }
        return processorIsActiveAndHasChannelIdS;
    }

    private static IEnumerable<RequestProcessor<InfoChannelRequest>> GetInfoChannelProcessors()
    {
        return ChannelRegistry.GetWorkers()
            .Select(worker => worker.Value.GetProcessor())
            .OfType<RequestProcessor<InfoChannelRequest>>();
    }

    private string ResolveClientAddress(string address)
    {
        if (!(address == "127.0.0.1"))
        {
            return address;
        }

        Guid configIdOrNull = _serverProvidingService.SingleServerConfigReader.TryGetServerId();
        // The lookup also returns a port, but it is discarded; only the IP replaces the address.
        if (!TryGetServerAddressAndPortFromBackupStorageById(configIdOrNull, out var ip, out var _))
        {
            return address;
        }
        return ip;
    }

    private CommonConfig GetConfigFromBackup()
    {
        return _serverProvidingService.ConfigProvider.GetConfig();
    }

    private bool TryGetServerAddressAndPortFromBackupStorageById(Guid serverId, out string ip, out int port)
    {
        // The out values start as an empty string and 0, so they are defined even when false is
        // returned.
        ip = string.Empty;
        port = 0;
        SecServer serverOrNull = GetConfigFromBackup().GetServerOrNull(serverId);
        if (serverOrNull == null)
        {
            return false;
        }
        ip = serverOrNull.Ip;
        port = serverOrNull.Port;
        return true;
    }
}
