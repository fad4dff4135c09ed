using System;
using System.Collections.Generic;
using System.IO;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;

namespace Gardalor.ClientServer
{
    /// <summary>The last serious problem of the server.</summary>
    public enum ServerProblems
    {
        None = 0,
        UnableToStopAlarmRecordingSafely,
        /// <summary>The licence and protection checks of the server's start.</summary>
        ProtectionInitFailure,
        KeyNotFound,
        AccessFailure,
        NoKeyConnected,
        KeyNotAccessing,
        PolicyFormNotInitialized,
        UnfixedEquipmentDetected,
        OperatingSystemDenied,
        LicenseInvalid,
        InterserverReservingChannelsLimitExceeded,
        Shutdown
    }

    /// <summary>The state of the server's subsystems.</summary>
    [Serializable]
    public class ServerSubSystemStates
    {
        /// <summary>The archive gets more than it can write.</summary>
        public bool ArchiveOverload { get; set; }
    }

    /// <summary>The SMART check of a hard drive.</summary>
    [Serializable]
    public class HardDriveSmartInfo
    {
        /// <summary>True when the drive's SMART sensors say it is sound; null when it has none.</summary>
        public bool? IsDriveCorrect { get; set; }

        /// <summary>Where the drive's partitions are mounted.</summary>
        public string RelatedHardDiskPartitionsMounPoint { get; set; }
    }

    /// <summary>The server's memory as a client sees it.</summary>
    [Serializable]
    public class PerformServerInfo
    {
        public long TotalRamBytes { get; set; }

        public long AvailableRamBytes { get; set; }

        /// <summary>How much of the memory is used, in percent.</summary>
        public int MemoryLoadPercent { get; set; }
    }

    /// <summary>What a client learns of a server: its identity, state, licence, configuration and archive.</summary>
    [Serializable]
    public class ServerInfo
    {
        public Guid ServerId { get; set; }
        public string ServerName { get; set; }
        public int ServerPort { get; set; }
        public string ServerVersion { get; set; }
        public LtvGorizontEdition LtvGorizontEdition { get; set; }
        /// <summary>The edition of the server's product; the Lt editions keep the server's port.</summary>
        public MelneDorEditions MelneDorEdition { get; set; }
        /// <summary>Null from a server that does not tell it.</summary>
        public bool? IsClientAutoUpdateEnabled { get; set; }
        public string ClientUpdateVersion { get; set; }
        public string IpDevicePackVersion { get; set; }
        public bool IsReplicationServer { get; set; }
        public bool IsEnableManualReplication { get; set; }
        public bool IsReservedModeActivated { get; set; }
        public bool UnavailableConfigSynchronization { get; set; }
        public DateTime ServerInitTime { get; set; }
        public ServerStates ServerState { get; set; }
        public string ServerStateDescription { get; set; }
        public string ServerArchiveProblemsDescription { get; set; }
        public string IncorrectConfigProblem { get; set; }
        public ServerProblems ServerProblem { get; set; }
        public ServerSubSystemStates SubSystemStates { get; set; }
        /// <summary>What the server's licence allows; null when the server has no licence.</summary>
        public LicParams LicenseParameters { get; set; }
        /// <summary>The id of the server's licence; null when the server has no licence.</summary>
        public string LicenseId { get; set; }
        /// <summary>What the configuration uses on the server.</summary>
        public LicParams UsedLicenses { get; set; }
        public List<HardDriveSmartInfo> HardDrivesSMART { get; set; }
        public Guid ConfigId { get; set; }
        public string ConfigName { get; set; }
        public Guid ConfigRevId { get; set; }
        public DateTime ConfigTimeStamp { get; set; }
        public bool IsDatabaseUnavailable { get; set; }
        public DateTime ServerLatestRecordTime { get; set; }
        public long TotalArchiveSizeInMb { get; set; }
        public double ArchiveWriteBytesPerSecond { get; set; }
        public double ArchiveWriteVideoFramesPerSecond { get; set; }
        public double ArchiveWriteSoundFramesPerSecond { get; set; }
        public bool IsErrorInFramesSaving { get; set; }
        public bool IsErrorInDbSaving { get; set; }
        public bool IsErrorInAllDrivesCorrupted { get; set; }
        public ArchiveTypes ArchiveWritingDriveTypes { get; set; }
        public List<ArchiveDriveSettings> CachedLogicDrives { get; set; }

        /// <summary>The server's product type and configuration protocol (ProductApi); a configurator configures only its own.</summary>
        public string ConfigurationProtocolVersion { get; set; }
    }

    /// <summary>ServerInfo with the client's address and the server machine's hardware.</summary>
    [Serializable]
    public class ServerInfoEx : ServerInfo
    {
        public string ClientIp { get; set; }
        public bool Is64BitOperatingSystem { get; set; }
        public bool Is64BitProcess { get; set; }
        public long TotalRamBytes { get; set; }
        public PerformServerInfo PerformServerInfo { get; set; }
        public int CoreNumber { get; set; }
        /// <summary>The processor's clock, in MHz.</summary>
        public uint ClockRate { get; set; }

        /// <summary>Whether the server takes licences activated online (the configurator's licence wizard asks).</summary>
        public bool IsOnlineLicenseActivationSupported { get; set; }
    }

    /// <summary>Builds the server's information.</summary>
    public interface IServerInfoSource
    {
        ServerInfoEx CreateServerInfo(string clientIp);

        ServerInfo CreateServerInfo();
    }

    /// <summary>The server's reserve mode (it runs the channels of servers that are down).</summary>
    public interface IServerReserving
    {
        bool IsReservedModeActived { get; }
    }

    /// <summary>The pack of camera drivers that the server runs with.</summary>
    public class IpDevicePackInfo : IService
    {
        /// <summary>Its version; null when the server has none.</summary>
        public Version Version { get; set; }
    }

    /// <summary>What the server's information tells of the server's own state; the server sets it at start (ServerContext.StatusSource).</summary>
    public interface IServerStatusSource
    {
        bool IsReplicationServer { get; }
        bool IsManualReplicationEnabled { get; }
        string ArchiveProblemsDescription { get; }
        string StateDescription { get; }
        string IncorrectConfigProblem { get; }
        ServerProblems ServerProblem { get; }
        ServerSubSystemStates SubSystemStates { get; }
        List<HardDriveSmartInfo> HardDrivesSmart { get; }
    }

    /// <summary>Asks for the configuration that the server runs (ServerConfigurationInfo).</summary>
    [Serializable]
    public class ServerConfigurationInfoRequest : ServerRequest
    {
        public ServerConfigurationInfoRequest(string serverUrl) : base(serverUrl) { }
    }

    /// <summary>The configuration that the server runs: its id, revision and time; empty without one.</summary>
    [Serializable]
    public class ServerConfigurationInfo
    {
        public ServerConfigurationInfo(Guid id, Guid revId, DateTime timeStamp)
        {
            Id = id;
            RevId = revId;
            TimeStamp = timeStamp;
        }

        public Guid Id { get; private set; }
        public Guid RevId { get; private set; }
        public DateTime TimeStamp { get; private set; }
    }

    /// <summary>New settings for the server (archive drives, ports ...), from a configurator of the schema version.</summary>
    [Serializable]
    public class ApplyServerSettingsRequest : ServerRequest
    {
        public ApplyServerSettingsRequest(string serverUrl, AuthInfo authInfo, ServerSettings serverSettings, int serverSettingsSchemaVersion)
            : base(serverUrl, authInfo)
        {
            ServerSettings = serverSettings;
            ServerSettingsSchemaVersion = serverSettingsSchemaVersion;
        }

        /// <summary>The settings from a configurator of this build's schema version.</summary>
        public ApplyServerSettingsRequest(string serverUrl, ServerSettings serverSettings, AuthInfo authInfo)
            : this(serverUrl, authInfo, serverSettings, SchemaVersionProvider.GetSchemaVersion(typeof(ServerSettings)))
        {
        }

        public ServerSettings ServerSettings { get; set; }

        public int ServerSettingsSchemaVersion { get; set; }

        public string Login
        {
            get { return AuthInfo == null ? null : AuthInfo.UserName; }
        }
    }

    /// <summary>The version of the schema of a settings type: the server takes settings of its own version or newer.</summary>
    public static class SchemaVersionProvider
    {
        public const int ServerSettingsSchemaVersion = 1;

        public static int GetSchemaVersion(Type settingsType)
        {
            if (settingsType == typeof(ServerSettings))
                return ServerSettingsSchemaVersion;
            throw new ArgumentOutOfRangeException("settingsType");
        }
    }

    /// <summary>The REST API is there while the server has a licence.</summary>
    public class DisabledFeaturesInfo : IDisabledFeaturesInfo, IService
    {
        public bool IsRestApiDisabled()
        {
            return ServerContext.LicenseParameters == null;
        }

        public bool HardwareKeyIsDefault()
        {
            return ServerContext.LicenseParameters == null;
        }

        public bool IsArchiveReplicationDisabled()
        {
            return ServerContext.LicenseParameters == null;
        }
    }
}

/// <summary>The server's information for the processors that are not given the driver pack (the HDD status).</summary>
internal static class ServerInfoProvider2
{
    public static ServerInfo Get(ISingleServerConfigReader serverConfigReader, IStatusProbe serverStatusService, IServerReserving serverReserving,
        PlatformServicesProvider platformServicesProvider)
    {
        var filler = new ServerInfoFiller(serverConfigReader, serverStatusService, new IpDevicePackInfo(), platformServicesProvider, serverReserving);
        return new ServerInfoProvider(filler).CreateServerInfo();
    }
}

/// <summary>Whether the server's hard drives pass their SMART checks.</summary>
internal static class SmartStatusChecker
{
    /// <summary>False when a drive's SMART check failed; true when all passed or none was checked.</summary>
    public static bool CheckSmartStatus(ServerInfo info)
    {
        return info.HardDrivesSMART == null || info.HardDrivesSMART.TrueForAll(d => d.IsDriveCorrect != false);
    }
}

/// <summary>How many frames the archive had to drop (shrink its queues) since the server started; the archive counts them.</summary>
public static class FramesShrinkingState
{
    private static long _shrinkedFramesCount;

    public static long ShrinkedFramesCount
    {
        get { return System.Threading.Interlocked.Read(ref _shrinkedFramesCount); }
    }

    public static void AddShrinkedFrames(int count)
    {
        System.Threading.Interlocked.Add(ref _shrinkedFramesCount, count);
    }
}

/// <summary>The version of the client update package on the server (registered in the registry by the updater); 0.0 when there is none.</summary>
internal static class ClientVersionSource
{
    /// <summary>The installer of the program in the client update package folder (registered by the updater), or null.</summary>
    public static string GetProgramPath(UpdateType updateType)
    {
        try
        {
            string folder = ReadValue("Path");
            if (string.IsNullOrEmpty(folder) || !System.IO.Directory.Exists(folder))
                return null;
            string pattern = updateType == UpdateType.Player ? "*player installer*.exe" : "*client *installer*.exe";
            return System.Linq.Enumerable.FirstOrDefault(System.IO.Directory.GetFiles(folder, pattern));
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "Client update package");
            return null;
        }
    }

    private static string ReadValue(string name)
    {
        string keyPath = CommonTools.RegistryKey.RegistryKeyUtil.GetComplexBrandKey("ClientUpdate",
            CommonTools.RegistryKey.RegistryKeyLocation.Default, CommonTools.RegistryKey.RegistryKeyLocationMode.Software);
        using (var root = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
        using (var key = root.OpenSubKey(keyPath))
            return key == null ? null : key.GetValue(name) as string;
    }

    public static Version GetUpdateVersion()
    {
        try
        {
            string keyPath = CommonTools.RegistryKey.RegistryKeyUtil.GetComplexBrandKey("ClientUpdate",
                CommonTools.RegistryKey.RegistryKeyLocation.Default, CommonTools.RegistryKey.RegistryKeyLocationMode.Software);
            using (var root = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32))
            using (var key = root.OpenSubKey(keyPath))
            {
                Version version;
                var versionText = key == null ? null : key.GetValue("Version") as string;
                return versionText != null && Version.TryParse(versionText, out version) ? version : new Version();
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "Client update version");
            return new Version();
        }
    }
}

public static class ObjectCopier
{
    /// <summary>A deep copy (through serialization).</summary>
    public static T CopyList<T>(T list)
    {
        return DeepCopy(list);
    }

    /// <summary>A deep copy of a serializable object (through serialization).</summary>
    public static T DeepCopy<T>(T source)
    {
        return Gardalor.ConstructionHelper.CreateNewInstance(source);
    }
}


namespace Gardalor.Monitoring
{
    public interface IVideoServerProvider
    {
        /// <summary>The archive of the started server, or null before it has started.</summary>
        ArchiveReader GetInitedVideoServer();
    }

    /// <summary>The server's own archive (ServerContext.Archive).</summary>
    public class VideoServerProvider : IVideoServerProvider, IService
    {
        public ArchiveReader GetInitedVideoServer()
        {
            return ServerContext.GetArchiveStatistics();
        }
    }

    public enum CameraStatus
    {
        Ok,
        /// <summary>The channel has no long-lived subscriber, or it started less than a minute ago and one stalled.</summary>
        Failed,
        HasSubscriberException,
        AlternateHasSubscriberException,
        SoundHasSubscriberException
    }

    /// <summary>The rates of a channel's live streams and of its recording, and its status.</summary>
    public class CameraStatistic
    {
        public CameraStatistic(Guid id, string name, bool altEnabled, double receiveVideoMbps, double receiveAltVideoMbps, double writeVideoMbps, CameraStatus status)
        {
            Id = id;
            Name = name;
            AltEnabled = altEnabled;
            ReceiveVideoMbps = receiveVideoMbps;
            ReceiveAltVideoMbps = receiveAltVideoMbps;
            WriteVideoMbps = writeVideoMbps;
            Status = status.ToString();
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public bool AltEnabled { get; private set; }
        public double ReceiveVideoMbps { get; private set; }
        public double ReceiveAltVideoMbps { get; private set; }
        public double WriteVideoMbps { get; private set; }
        public string Status { get; private set; }
    }
}
