using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;

/// <summary>
/// Reads the storage's configuration from its file: the system's CommonConfig that the server keeps
/// (Config/CommonConfig.cfg beside the program, serialized, through ServerConfigStorage).
/// </summary>
internal class ConfigGetter : IService
{
    private readonly ISingleServerConfigReader _reader;

    public ConfigGetter(ISingleServerConfigReader reader)
    {
        _reader = reader;
    }

    /// <summary>The configuration in the file; ConfigStorageException when there is none.</summary>
    public CommonConfig GetConfigFromFile()
    {
        var stored = _reader.TryGetSingleServerConfig();
        if (stored == null || stored.Config == null)
            throw new ConfigStorageException("The config storage has no configuration");
        return stored.Config;
    }
}
