/*
 * Builds ServerInfoEx objects for callers and delegates all the filling to ServerInfoFiller.
 */
using System;
using Gardalor.ClientServer;

public class ServerInfoProvider : IServerInfoSource
{
    private readonly ServerInfoFiller _serverInfoFiller;

    public ServerInfoProvider(ServerInfoFiller serverInfoFiller)
    {
        if (serverInfoFiller == null)
            throw new ArgumentNullException("serverInfoFiller");

        _serverInfoFiller = serverInfoFiller;
    }

    public ServerInfoEx CreateServerInfo(string clientIp)
    {
        // The client IP is set before filling. The parameterless overload below leaves it unset
        // and returns the object as its base type ServerInfo.
        ServerInfoEx serverInfo = new ServerInfoEx { ClientIp = clientIp};
        _serverInfoFiller.FillServerInfo(serverInfo);
        return serverInfo;
    }

    public ServerInfo CreateServerInfo()
    {
        ServerInfoEx serverInfo = new ServerInfoEx();
        _serverInfoFiller.FillServerInfo(serverInfo);
        return serverInfo;
    }
}
