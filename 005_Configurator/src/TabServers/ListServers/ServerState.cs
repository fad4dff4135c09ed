namespace Configurator.TabServers.ListServers
{
    /// <summary>
    /// Whether a server exists, is unreachable or has a changed config.
    /// </summary>
    enum ServerState
    {
        Exist,
        NotExist,
        Unavailable,
        ConfigChanged,
        /// <summary>The name under which the servers' operations read NotExist.</summary>
        ServerNotExist = NotExist
    }
}
