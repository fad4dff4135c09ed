namespace CallevelGorizontSDK
{
    /// <summary>
    /// What the server of this machine keeps of its own (configuration, id, settings, port), read from its files
    /// (ServerConfigStorage) by the programs beside it.
    /// </summary>
    public class SingleServerConfigReader : ServerConfigStorage
    {
    }
}
