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
            MelneDorEdition = source.MelneDorEdition;
            IsClientAutoUpdateEnabled = source.IsClientAutoUpdateEnabled;
            archiveDrivesList = new System.Collections.Generic.List<ArchiveDriveSettings>(source.archiveDrivesList);
        }

        /// <summary>Changes with each saved revision of the settings.</summary>
        public Guid VersionId { get; set; }

        /// <summary>The edition of the server's product (the settings editor offers the recorders' functions by it).</summary>
        public Gardalor.ClientServer.MelneDorEditions MelneDorEdition { get; set; }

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

        /// <summary>Whether the archive's folder on a drive may be other than ArchiveDefaults.ArchivePath.</summary>
        public bool IsArchivePathChangeable { get; set; }

        /// <summary>Whether the server sends the channels' streams by multicast (on the adapter of MulticastInterfaceMacAddress).</summary>
        public bool MulticastAllowed { get; set; }

        /// <summary>How the server saves events (the settings editor's page binds to it).</summary>
        public EventsSaveSettings EventsSaveSettings { get; set; } = new EventsSaveSettings();
    }

    /// <summary>The server's settings of saving events; no file names a member of them (the editor's page binds to them).</summary>
    [Serializable]
    public class EventsSaveSettings
    {
    }

    /// <summary>What a new archive drive of the server settings starts with.</summary>
    public static class ArchiveDefaults
    {
        /// <summary>The archive's folder on a drive (the server's own archive folder is named so too).</summary>
        public const string ArchivePath = "Archive";
    }
}
