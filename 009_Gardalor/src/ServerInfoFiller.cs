/*
 * Fills a ServerInfoEx snapshot with the server's identity, state, licence, host hardware, active
 * configuration and archive statistics. Values are read in one pass from the static ServerContext
 * and from the injected readers. Fields that depend on server settings are set only when settings
 * exist. Each risky group of reads sits in its own try block that logs and continues, so a failing
 * source leaves its fields at their defaults without stopping the rest. ServerInfoProvider creates
 * the object and calls FillServerInfo.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.PlatformDependent.PerfomanceCounters;
using Gardalor.PlatformDependent.PerfomanceCounters.Exceptions;
using Gardalor.PlatformDependent.SystemDeviceInfo;
using Gardalor.PlatformDependent.SystemDeviceInfo.Exceptions;

public class ServerInfoFiller
{
    private readonly ISingleServerConfigReader _serverConfigReader;
    private readonly IStatusProbe _serverStatusService;
    private readonly IpDevicePackInfo _ipDevicePackInfo;
    private readonly PlatformServicesProvider _platformServicesProvider;
    private readonly IServerReserving _serverReserving;

    public ServerInfoFiller(
        ISingleServerConfigReader serverConfigReader, 
        IStatusProbe serverStatusService, 
        IpDevicePackInfo ipDevicePackInfo,
        PlatformServicesProvider platformServicesProvider,
        IServerReserving serverReserving)
    {
        // All five dependencies are required, so a missing one fails construction rather than the
        // first fill.
        if (serverConfigReader == null)
            throw new ArgumentNullException("serverConfigReader");

        if (serverStatusService == null)
            throw new ArgumentNullException("serverStatusService");

        if (ipDevicePackInfo == null)
            throw new ArgumentNullException("ipDevicePackInfo");
        if (platformServicesProvider == null)
            throw new ArgumentNullException("platformServicesProvider");

        if (serverReserving == null)
            throw new ArgumentNullException("serverReserving");

        _serverConfigReader = serverConfigReader;
        _serverStatusService = serverStatusService;
        _ipDevicePackInfo = ipDevicePackInfo;
        _platformServicesProvider = platformServicesProvider;
        _serverReserving = serverReserving;
    }

    public void FillServerInfo(ServerInfoEx serverInfo)
    {
        serverInfo.ServerId = ServerContext.GetServerId();
        // Without server settings, the port, replication flags, edition and auto-update flag keep
        // their default values.
        if (ServerContext.ServerSettings != null)
        {
            serverInfo.ServerPort = _serverConfigReader.GetServerPort();
            serverInfo.IsReplicationServer = ServerContext.IsReplicationServer();
            serverInfo.IsEnableManualReplication = ServerContext.IsManualReplicationEnabled();
            serverInfo.LtvGorizontEdition = ServerContext.ServerSettings.LtvGorizontEdition;
            serverInfo.IsClientAutoUpdateEnabled = ServerContext.ServerSettings.IsClientAutoUpdateEnabled;
        }

        // Set to true whenever the status probe reports that it is not available.
        serverInfo.UnavailableConfigSynchronization = !_serverStatusService.IsAvailable;
        serverInfo.ServerInitTime = ServerContext.GetServerInitTime();
        serverInfo.ServerState = ServerContext.GetServerState();
        serverInfo.ServerArchiveProblemsDescription = ServerContext.GetServerArchiveProblemsDescription();
        serverInfo.ServerStateDescription = ServerContext.GetServerStateDescription();
        serverInfo.IncorrectConfigProblem = ServerContext.GetIncorrectConfigProblem();    
        serverInfo.ServerProblem = ServerContext.GetServerProblem();
        serverInfo.SubSystemStates = ServerContext.GetSubSystemStates();
        serverInfo.LicenseParameters = ServerContext.LicenseParameters;
        serverInfo.LicenseId = Gardalor.Config.LicenseCheckHelper.LicenseId;
        serverInfo.HardDrivesSMART = ServerContext.GetHardDrivesSmart();
        serverInfo.ServerVersion = ApplicationInfo.GetVersionInfo().GetVersionString();
        serverInfo.ConfigurationProtocolVersion = Gardalor.ProductApi.GetCurrent().GetProductType();
        serverInfo.Is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
        serverInfo.Is64BitProcess = Environment.Is64BitProcess;

        // A failed memory read leaves TotalRamBytes and PerformServerInfo unset. Only
        // MemoryStatusReadException is caught here, so other exceptions propagate to the caller.
        try
        {
            MemoryStatusReader memoryStatusReader = _platformServicesProvider.GetPerformanceInfo().GetMemoryStatusReader();
            MemoryStatus memoryStatus = memoryStatusReader.GetMemoryStatus();
            serverInfo.TotalRamBytes = memoryStatus.TotalMemoryBytes;
            serverInfo.PerformServerInfo = PerformanceInfoConverter.ConvertPerformance(memoryStatusReader);
        }
        catch (MemoryStatusReadException ex)
        {
            Logger.LogException(ex, string.Empty);
        }

        serverInfo.CoreNumber = Environment.ProcessorCount;
        // Null when the device pack reports no version.
        serverInfo.IpDevicePackVersion = _ipDevicePackInfo.Version?.ToString();

        CpuInfo deviceInfo = _platformServicesProvider.GetServices().GetDeviceInfoProvider();
        // Only CpuInfoException is caught, and ClockRate then keeps its default.
        try
        {
            serverInfo.ClockRate = (uint)deviceInfo.GetProcessorSpeed();
        }
        catch (CpuInfoException ex)
        {
            Logger.LogException(ex, string.Empty);
        }

        serverInfo.ClientUpdateVersion = ClientVersionSource.GetUpdateVersion().ToString();

        var singleServerConfig = _serverConfigReader.TryGetSingleServerConfig();
        // With no single-server config, an empty CommonConfig is used, so the fields below come
        // from a fresh object instead of failing on null.
        var config = singleServerConfig != null ? singleServerConfig.Config : new CommonConfig();
        // Fields are set in order, so an exception part way through leaves earlier fields filled
        // and later ones at their defaults; any exception is logged and the method goes on.
        try
        {
            serverInfo.UsedLicenses = Gardalor.Config.LicenseCheckHelper.GetUsedLicParams(config, ServerContext.GetServerId());
            serverInfo.ConfigId = config.Id;
            serverInfo.ConfigName = config.Name;
            serverInfo.ConfigRevId = config.RevId;
            serverInfo.ConfigTimeStamp = config.TimeStamp;
            serverInfo.IsReservedModeActivated = _serverReserving.IsReservedModeActived;
            // Always reported as available at this point.
            serverInfo.IsDatabaseUnavailable = false;

            // The name is copied only when the config both lists this server and returns a
            // non-null entry for it.
            if (config.HasServer(ServerContext.GetServerId()) && config.GetServer(ServerContext.GetServerId()) != null)
            {
                serverInfo.ServerName = config.GetServer(ServerContext.GetServerId()).Name;
            }

            ArchiveReader serverStatistics = ServerContext.GetArchiveStatistics();
            // Without archive statistics, all archive fields keep their defaults.
            if (serverStatistics != null)
            {
                // A missing last write time is reported as DateTime.MinValue.
                serverInfo.ServerLatestRecordTime = serverStatistics.GetServerLastDatabaseWriteTime() ?? DateTime.MinValue;
                serverInfo.TotalArchiveSizeInMb = serverStatistics.GetTotalArchiveSizeInMb();
                serverInfo.ArchiveWriteBytesPerSecond = serverStatistics.GetArchiveWriteBytesPerSecond();
                serverInfo.ArchiveWriteVideoFramesPerSecond = serverStatistics.GetArchiveWriteVideoFramesPerSecond();
                serverInfo.ArchiveWriteSoundFramesPerSecond = serverStatistics.GetArchiveWriteSoundFramesPerSecond();
                serverInfo.IsErrorInFramesSaving = serverStatistics.GetIsErrorInFramesSaving();
                serverInfo.IsErrorInDbSaving = serverStatistics.GetIsErrorInDbSaving();
                serverInfo.IsErrorInAllDrivesCorrupted = serverStatistics.GetIsErrorInAllDrivesCorrupted();
                serverInfo.ArchiveWritingDriveTypes = serverStatistics.GetArchiveWritingDriveTypes();
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "fdoidfodfkd");
        }

        try
        {
            Gardalor.Config.ServerSettings serverSettings = ServerContext.ServerSettings;

            if (serverSettings != null)
            {
                List<ArchiveDriveSettings> archiveDrives = serverSettings.archiveDrivesList;
                if (archiveDrives != null)
                {
                    // The drive list goes through ObjectCopier.CopyList before being stored, and
                    // only when both the settings and their list exist.
                    serverInfo.CachedLogicDrives = ObjectCopier.CopyList<List<ArchiveDriveSettings>>(archiveDrives);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "fdifdidfiodfi");
        }
    }
}
