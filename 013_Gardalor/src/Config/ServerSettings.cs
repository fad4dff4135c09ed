using System;

namespace Gardalor.Config
{
    /// <summary>The settings of one server that are kept beside its configuration (port, gateway, how it runs).</summary>
    [Serializable]
    public class ServerSettings
    {
        public ServerSettings()
        {
            ServerPort = 8080;
            GatewaySettings = new GatewaySettings();
        }

        /// <summary>A copy of <paramref name="source"/>.</summary>
        public ServerSettings(ServerSettings source)
        {
            VersionId = source.VersionId;
            ServerPort = source.ServerPort;
            GatewaySettings = new GatewaySettings
            {
                Port = source.GatewaySettings.Port,
                ForbidGateway = source.GatewaySettings.ForbidGateway,
                ForbidProxy = source.GatewaySettings.ForbidProxy,
                IsMobilePushEnabled = source.GatewaySettings.IsMobilePushEnabled,
            };
            IsServerRunNotAsSystem = source.IsServerRunNotAsSystem;
            LtvGorizontEdition = source.LtvGorizontEdition;
        }

        /// <summary>Changes with each saved revision of the settings.</summary>
        public Guid VersionId { get; set; }

        /// <summary>The port of the server's HTTP and client-server requests.</summary>
        public int ServerPort { get; set; }

        public GatewaySettings GatewaySettings { get; set; }

        /// <summary>True when the server's process does not run as the system account.</summary>
        public bool IsServerRunNotAsSystem { get; set; }

        /// <summary>The edition that the server ran as when the settings were saved.</summary>
        public LtvGorizontEdition LtvGorizontEdition { get; set; }
    }
}
