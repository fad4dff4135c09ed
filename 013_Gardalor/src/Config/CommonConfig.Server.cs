using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// The members of the configuration model that the main server (041_ZenraRio) reads: which channels a server runs, its
// own settings (network drives, RTSP and ONVIF, multicast, watchdog), its archive drives' state and its licence.

namespace Gardalor.Config
{
    public partial class CommonConfig
    {
        /// <summary>The channels' configuration (the server host's name of ChannelsConfig).</summary>
        public ChannelsConfig Config => ChannelsConfig;

        /// <summary>The general settings of the plug-ins, by plug-in id (serialized).</summary>
        public Dictionary<Guid, byte[]> PluginSettings { get; set; } = new Dictionary<Guid, byte[]>();

        /// <summary>The multicast ports of the system (0: none).</summary>
        public int MulticastPort { get; set; }

        public int MulticastAltPort { get; set; }

        public int ServersCount => Servers.Count;

        /// <summary>The ids of the system's servers (its machines).</summary>
        public List<Guid> GetMachineGuids() => Servers.Select(s => s.Id).ToList();

        /// <summary>The channels that the server runs: those bound to it, else those that name it.</summary>
        public List<SecChannel> GetMyChannels(Guid serverId) =>
            ChannelsConfig.SecChannels.Where(c => BindingOf(c).ServerId == serverId).ToList();

        public List<SecChannel> GetServerChannels(Guid serverId) => GetMyChannels(serverId);

        /// <summary>The channels that the server reserves for their main server.</summary>
        public List<SecChannel> GetMyAllReservedChannels(Guid serverId) =>
            ChannelsConfig.SecChannels.Where(c => BindingOf(c).ReservedServerId == serverId).ToList();

        public List<SecChannel> GetServerReservedChannels(Guid serverId) => GetMyAllReservedChannels(serverId);

        /// <summary>The channels that the server replicates.</summary>
        public List<SecChannel> GetMyReplicaChannels(Guid serverId) =>
            ChannelsConfig.SecChannels.Where(c => BindingOf(c).ReplicationServerId == serverId).ToList();

        public List<SecChannel> GetReplicationChannels(Guid serverId) => GetMyReplicaChannels(serverId);

        public bool IsReplicationServer(Guid serverId)
        {
            var server = GetServer(serverId);
            return server != null && server.IsReplicationServer;
        }

        /// <summary>The free space (percent) below which the replication server moves archive; 90 when unset.</summary>
        public int GetReplicationThresholdOrDefault(Guid serverId)
        {
            var server = GetServer(serverId);
            return server != null && server.ReplicationThreshold > 0 ? server.ReplicationThreshold : 90;
        }

        public int GetReplicationThresholdToMoveOrDefault(Guid serverId)
        {
            var server = GetServer(serverId);
            return server != null && server.ReplicationThresholdToMove > 0 ? server.ReplicationThresholdToMove : 80;
        }

        private ChannelBindings BindingOf(SecChannel channel)
        {
            ChannelBindings binding;
            return ChannelsBindings.TryGetValue(channel.Id, out binding) ? binding : new ChannelBindings { ServerId = channel.ServerId };
        }
    }

    public partial class ChannelsConfig
    {
        public int SecChannelsCount => SecChannels.Count;

    }

    /// <summary>How a channel's device delivers its streams: the server connects to it, or it pushes them.</summary>
    public enum PushTypes
    {
        None,
        Native
    }

    public partial class SecChannel
    {
        /// <summary>The channel's id (the server host's name of Id).</summary>
        public Guid ID => Id;

        /// <summary>The channel's video is pushed to the cloud server.</summary>
        public bool PushToCloud { get; set; }

        /// <summary>The channel's streams are multicast.</summary>
        public bool MulticastEnabled { get; set; }

        /// <summary>The archive may switch between the main and the alternative stream.</summary>
        public bool AllowChangeArchiveStream { get; set; }

        /// <summary>The camera's inputs and outputs are handled.</summary>
        public bool IsIOProcessingOn { get; set; }

        public PushTypes PushDeviceTypes { get; set; }

        /// <summary>The channel's settings of each attached analyst, by analyst id (serialized).</summary>
        public Dictionary<Guid, byte[]> AnalystsSettings { get; set; } = new Dictionary<Guid, byte[]>();

        /// <summary>What the channel's decoder is told besides the frames.</summary>
        public Gardalor.DecodingProviding.AdditionalDecodingInfo GetAdditionalDecodingInfo() => Gardalor.DecodingProviding.AdditionalDecodingInfo.Empty;
    }

    public partial class SecServer
    {
        /// <summary>Its reserve server takes its channels over at once.</summary>
        public bool UseFastReservation { get; set; }

        public int ReplicationThreshold { get; set; }

        public int ReplicationThresholdToMove { get; set; }
    }

    /// <summary>The product that a licence is issued for (a camera brand's edition, or the general one).</summary>
    public enum ProductTypes
    {
        General,
        Gvm,
        Arecont,
        Axis,
        ONVIF,
        Panasonic
    }

    /// <summary>The edition of a licence.</summary>
    public enum ProductEditions
    {
        Demo,
        Standard,
        Pro,
        Ultimate
    }

    public partial class LicParams
    {
        public LicParams()
        {
        }

        /// <summary>Licence parameters from the codes that a protection key holds: cameras, servers, sound and PTZ channels.</summary>
        public LicParams(IList<int> codes)
        {
            MaxCameras = codes.Count > 0 ? codes[0] : 0;
            MaxServers = codes.Count > 1 ? codes[1] : 0;
            MaxSoundChannels = codes.Count > 2 ? codes[2] : 0;
            MaxPTZChannels = codes.Count > 3 ? codes[3] : 0;
        }

        /// <summary>The end of the licence; null when it does not end.</summary>
        public DateTime? TimeLimit { get; set; }

        public string TimeLimitStringValue => TimeLimit.HasValue ? TimeLimit.Value.ToString("dd.MM.yyyy") : string.Empty;

        public ProductTypes ProductType { get; set; }

        public ProductEditions ProductEdition { get; set; }
    }

    public static partial class LicenseCheckHelper
    {
        /// <summary>The licence as a log line.</summary>
        public static string GetLicLogStr(LicParams licParams) => licParams == null
            ? "no licence"
            : string.Format("cameras {0}, servers {1}, sound {2}, PTZ {3}, reserved {4}, until {5}", licParams.MaxCameras, licParams.MaxServers,
                licParams.MaxSoundChannels, licParams.MaxPTZChannels, licParams.MaxReservedChannels, licParams.TimeLimitStringValue);

        public static ProductEditions DetermineProductEdition(LicParams licParams) => licParams == null ? ProductEditions.Demo : licParams.ProductEdition;

        public static string GetProductEditionString(ProductEditions edition) => edition.ToString();

        /// <summary>The server's channels past its licence's camera count (the last ones of the configuration), with their number.</summary>
        public static Dictionary<Guid, string> GetExcessChannels(LicParams licParams, CommonConfig config, Guid serverId)
        {
            var mine = config.GetMyChannels(serverId).Where(c => !c.IsDisabled).ToList();
            int allowed = licParams == null ? 0 : licParams.MaxCameras;
            return mine.Skip(allowed).Select((c, i) => new { c.Id, Number = allowed + i + 1 }).ToDictionary(x => x.Id, x => x.Number.ToString());
        }

        /// <summary>Whether the channels that the server reserves exceed the reserved channels of its licence.</summary>
        public static bool ServerHasInterserverReservingLicenseError(CommonConfig config, Guid serverId, int maxReservedChannels) =>
            config.GetMyAllReservedChannels(serverId).Count > maxReservedChannels;
    }

    public partial class ServerSettings
    {
        public List<NetworkDriveSettings> networkDrives { get; set; } = new List<NetworkDriveSettings>();

        /// <summary>The platform the server runs on.</summary>
        public PlatformID platform { get; set; } = Environment.OSVersion.Platform;

        public bool isTrafficSignalServer { get; set; }

        public RTSPServerSettings RtspServerSettings { get; set; } = new RTSPServerSettings();

        public OnvifServerSettings OnvifServerSettings { get; set; } = new OnvifServerSettings(false, string.Empty);

        /// <summary>The server opens its ports (UPnP) when they are not in the dynamic range.</summary>
        public bool? IsPortOpeningEnable { get; set; }

        public bool? IsUseUpnp { get; set; }

        /// <summary>The cloud server that channels are pushed to: its host, HTTP port and password.</summary>
        public string Host { get; set; }

        public string PortHTTP { get; set; }

        public string PushServerPassword { get; set; }

        public string MulticastInterfaceMacAddress { get; set; }

        /// <summary>The hardware watchdog board on a serial port, and its start interval (minutes).</summary>
        public bool IsWatchdogEnabled { get; set; }

        public string WatchdogSerialPortName { get; set; }

        public byte WatchdogStartIntervalMin { get; set; }

        /// <summary>The ids of the machines that the server's archive drives belong to (the server's own).</summary>
        public List<Guid> GetMachineGuids() => archiveDrivesList.Select(d => d.DriveId).Distinct().ToList();
    }

    public partial class ArchiveDriveSettings
    {
        public DriveType DriveType { get; set; } = DriveType.Fixed;

        /// <summary>What the drive holds: the archive, the database, the emergency archive, a duplicate of the archive.</summary>
        public bool EnableArchiveOnDrive { get; set; }

        public bool EnableDatabaseOnDrive { get; set; }

        public bool EmergencyDrive { get; set; }

        public bool DuplicateDrive { get; set; }

        /// <summary>The drive's kind (the server host's name of DriveType).</summary>
        public DriveType Type => DriveType;

        /// <summary>The drive's root (DriveName).</summary>
        public string Letter => DriveName;
    }
}

namespace Gardalor
{
    public static partial class MD5Helper
    {
        /// <summary>The MD5 of a file's bytes, in lower-case hex; null when there is no such file.</summary>
        public static string MD5HashFromFile(string path)
        {
            if (!File.Exists(path))
                return null;
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(File.ReadAllBytes(path)).Select(b => b.ToString("x2")));
        }
    }
}
