using System;
using Gardalor.Config;

namespace Gardalor.ConfigProviding
{
    /// <summary>The configuration that one server keeps of its own (the whole system's CommonConfig).</summary>
    [Serializable]
    public class SingleServerConfig
    {
        public SingleServerConfig(CommonConfig config)
        {
            Config = config;
        }

        public CommonConfig Config { get; private set; }
    }

    /// <summary>Reads what a server keeps of its own: configuration, id, settings and port.</summary>
    public interface ISingleServerConfigReader
    {
        /// <summary>The server's configuration, or null when it has none.</summary>
        SingleServerConfig TryGetSingleServerConfig();

        /// <summary>The server's id, or Guid.Empty when it has none yet.</summary>
        Guid TryGetServerId();

        /// <summary>The server's settings, or null when it has none.</summary>
        ServerSettings TryGetServerSettings();

        /// <summary>The port that the configuration (else the settings, else 8080) gives the server.</summary>
        int GetServerPort();
    }
}

namespace Gardalor.Config.ConfigProviding
{
    /// <summary>The server settings as last read.</summary>
    public interface IServerSettingsCache
    {
        ServerSettings GetCachedServerSettings();
    }
}
