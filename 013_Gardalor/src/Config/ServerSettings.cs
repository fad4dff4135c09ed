using System;

namespace Gardalor.Config
{
    /// <summary>The settings of one server that are kept beside its configuration (port, gateway, how it runs).</summary>
    [Serializable]
    public partial class ServerSettings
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
            IsClientAutoUpdateEnabled = source.IsClientAutoUpdateEnabled;
            archiveDrivesList = new System.Collections.Generic.List<ArchiveDriveSettings>(source.archiveDrivesList);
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

        /// <summary>Whether the clients update themselves from the server's client package.</summary>
        public bool IsClientAutoUpdateEnabled { get; set; }

        /// <summary>The drives that the archive is kept on.</summary>
        public System.Collections.Generic.List<ArchiveDriveSettings> archiveDrivesList { get; set; } = new System.Collections.Generic.List<ArchiveDriveSettings>();
    }
}
