using Gardalor.ConfigProviding;

/// <summary>
/// The server's own store of its configuration as the config storage writes to it (IServerConfigWriter): a saved
/// configuration is stored, then handed to the server's configuration hubs, whose listener (the server host) applies
/// it to the running server.
/// </summary>
public class ServerConfigWriter : ServerConfigStorage, IServerConfigWriter
{
    private readonly SecurityManager _securityManager;

    public ServerConfigWriter(SecurityManager securityManager)
    {
        _securityManager = securityManager;
    }

    public new void SaveSingleServerConfig(SingleServerConfig singleServerConfig)
    {
        base.SaveSingleServerConfig(singleServerConfig);
        _securityManager.RaiseSingleServerConfigChanged(singleServerConfig);
    }
}
