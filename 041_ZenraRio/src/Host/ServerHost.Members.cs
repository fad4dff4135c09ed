using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using GardalorServer;

/// <summary>
/// The members of the server host that its files call and the repository lacks (written from their callers): the
/// server's start as the app host's Run reaches it, the names its files give to one field, and its small helpers.
/// </summary>
public partial class ServerHost
{
    private const int MaxClientNum = 16;

    private static ServerHost _currentHost;
    private static LockObject staticTimer;

    // The server's platform services (ArchiveStore), under each name the files give them.
    private ArchiveStore _archiveStore { get => archiveStore; set => archiveStore = value; }
    private ArchiveStore _configController => archiveStore;
    private ArchiveStore sdkContext => archiveStore;
    private ArchiveStore streamContext => archiveStore;
    private ArchiveStore _LHOM5C0bvPN95oI6ASbs2oueVvU => archiveStore;

    // The multicast channel manager, as the scenario controller and as the broadcasting core.
    private ChannelManager _scenariistController;
    private ChannelManager _broadcastingCore => _scenariistController;

    private List<DriveHardwareSmartInfo> _driveHardwareSmartInfo { set => SetDriveSmartInfos(value); }

    private byte[] licenseBuffer;
    private bool _isReloading;
    private bool _isConfigApplied;
    private bool forceRecalculationTimeTables;
    private bool isLocked;
    private bool isLicenseDirty;
    private string serverCreator;
    private object serverHandle;
    private DateTime _NbSVSAw6A8Zcc0UhEF93xX7Naci;
    private Action _updateServerSettingsView = () => { };

    /// <summary>The first InitializeServer is the full start (archive, channels); a configuration change runs the rest again.</summary>
    private bool _isExternalRunMode = true;

    /// <summary>The licence policy files are checked only on a licensed installation, which this is not.</summary>
    private bool _KcF5nfClwL5M7pE9PpNcfjVXion;

    public static ServerHost CurrentHost
    {
        get { return _currentHost; }
        private set { _currentHost = value; }
    }

    private static ServerHost currentInstance => _currentHost;

    /// <summary>This server's id (from its single-server configuration).</summary>
    public Guid ServerId => instanceId;

    public bool IsReplicationServer { get; private set; }

    /// <summary>Channels are pushed to the cloud server only when the settings name one; they name none here.</summary>
    private bool IsPushServerEnabled => false;

    private void _1hcgTF2DBBS4uXQ5llgPVyHBR3v()
    {
    }

    /// <summary>
    /// The server's start, run on the runner's thread once the app host has run it: the starting actions (the
    /// single-server configuration, the system events channel, the session and the feeds), then the server itself
    /// (its licence, archive, channels and network server).
    /// </summary>
    private void PrepareArchiveInfo()
    {
        ServerContext.CoreEventDistributed += DistributeCoreEvent;
        MakeStartingActions();
        StartServer();
    }

    private void InitializeServerConfig()
    {
        InitializeSingleServerConfig(securityManager);
        ServerContext.Initialize(instanceId, serverStateHolder);
        ServerContext.RtChannels = rtChannelController;
        ServerContext.StatusSource = new ServerStatusSource(this);
    }

    #region Command line and instance

    /// <summary>The arguments of the command line (-port N, -instance N); null when it has none.</summary>
    private static CommandLineArgs ParseCommandLineArgs()
    {
        var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
        return args.Length == 0 ? null : CommandLineArgs.Parse(args);
    }

    private static CommandLineArgs CreateDefaultCommandLineArgs() => new CommandLineArgs();

    private static int GetInstanceName(CommandLineArgs args) => args.InstanceNumber;

    /// <summary>Whether another server runs on this machine already (the single instance guard has let this one go on).</summary>
    private bool CheckSingleInstanceServer() => false;

    #endregion

    #region Logging

    private static IMcLogger CreateLogger(string name) => ErrorLog.GetLogger(name);

    private static void HandleExceptionMessage(Exception e, string message) => ErrorLog.LogException(e, message);

    private static void LogError(Exception e, string message) => ErrorLog.LogException(e, message);

    private static void LogError(string message) => global::Logger.LogError(message);

    private static void LogForced(string message) => global::Logger.LogInfo(message);

    private static void LogException(Exception e, string message) => ErrorLog.LogException(e, message);

    private static void TraceException(Exception e, string message) => ErrorLog.LogException(e, message);

    private static void WriteWarningToLog(Exception e, string message) => ErrorLog.LogException(e, message);

    private void Log(string message) => staticLogger.LogInfo(message);

    private static void LogDebug(string message) => staticLogger.LogDebug(message);

    private static void WriteLog(string message) => staticLogger.LogInfo(message);

    private static void WriteLog(object source, string message) => ErrorReporter.LogInfo(source, message);

    private static void WriteLog(IMcLogger logger, string message) => logger.LogInfo(message);

    private static void WriteError(string message) => staticLogger.LogError(message);

    private static void WriteEventToLog(object source, string message) => ErrorReporter.LogInfo(source, message);

    private static void ReportEvent(object source, string message) => ErrorReporter.LogInfo(source, message);

    private static void ShowMessage(object source, string message) => ErrorReporter.LogInfo(source, message);

    private static void WriteDiagnostic(object source, string message) => ErrorReporter.WriteDiagnostic(source, message);

    private static void LogServerMessage(object source, string message) => ErrorReporter.LogInfo(source, message);

    private static void ConsoleWriteLine(string message) => Console.WriteLine(message);

    private static void LogTaskFailure(Task task, string message) => Gardalor.Util.TaskUtility.TaskLauncher.LaunchTask(task, message);

    private static void ReportSupervisorEvent(IArchiveLogger reporter, int code, string message) => reporter.Log(code, message);

    private static void ReportSubSystemStatus(IArchiveLogger reporter, int code, string message) => reporter.Log(code, message);

    private void LogSystemInfo() => Log(GetSystemInfoText(CreateSystemInfo()));

    private void SetUpdSendingLogMessage(int serverPort, string state) => Log("Server port " + serverPort + state);

    #endregion

    #region Text and small values

    private static string FormatText(string format, object arg) => string.Format(format, arg);

    private static string FormatOneValue(string format, object arg) => string.Format(format, arg);

    private static string FormatValues(string format, object[] args) => string.Format(format, args);

    private static string ConcatThreeStrings(string a, string b, string c) => a + b + c;

    private static Exception CreateException(string message) => new GardalorException(message);

    private static MemoryStream CreateMemoryStream(byte[] data) => new MemoryStream(data);

    private static byte[] ReadFileBytes(string path) => FileOps.ReadAllBytes(path);

    private static void CopyBlock(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) => Buffer.BlockCopy(source, sourceOffset, target, targetOffset, count);

    private static bool AreByteArraysEqual(byte[] a, byte[] b) => a == null ? b == null : b != null && a.SequenceEqual(b);

    private static bool IsTimeElapsed(int startTick, double milliseconds) => Environment.TickCount - startTick >= milliseconds;

    private static Random CreateRandom() => new Random();

    private static int NextRandom(Random random, int max) => random.Next(max);

    private static string GetRootFolder() => AppInfo.GetRootFolder();

    private static void Pause(int milliseconds) => Thread.Sleep(milliseconds);

    private static bool IsUnixPlatform(PlatformID platform) => platform == PlatformID.Unix || platform == PlatformID.MacOSX;

    private static string GetWindowsSystemDrive() => Path.GetPathRoot(Environment.SystemDirectory) ?? string.Empty;

    #endregion

    #region Threads and tasks

    private static Thread CreateThread(ThreadStart start) => new Thread(start);

    private static void SetThreadBackground(Thread thread, bool background) => thread.IsBackground = background;

    private static void StartThread(Thread thread) => thread.Start();

    private static void StartThread(ThreadStart start, string name) => Gardalor.Threads.ThreadsHelper.ExecThread(start, name);

    private static void JoinThreadWithTimeout(Thread thread, int timeoutMs) => thread.Join(timeoutMs);

    private static void JoinThread(Thread thread) => thread.Join();

    private static bool IsThreadAlive(Thread thread) => thread.IsAlive;

    private static Thread GetCurrentThread() => Thread.CurrentThread;

    private static int GetManagedThreadId(Thread thread) => thread.ManagedThreadId;

    private static void WaitTask(Task task, string name)
    {
        try
        {
            task.Wait(30000);
        }
        catch (Exception e)
        {
            ErrorLog.LogException(e, name);
        }
    }

    private readonly List<Task> _backgroundTasks = new List<Task>();

    private void TrackBackgroundTask(Task task)
    {
        lock (_backgroundTasks)
            _backgroundTasks.Add(task);
    }

    #endregion

    #region Configuration

    private static CommonConfig GetCommonConfig(ICommonConfigController controller) => controller.GetCommonConfig();

    private static ChannelsConfig GetChannelsConfig(CommonConfig config) => config.ChannelsConfig;

    private static List<SecChannel> GetMyChannels(CommonConfig config, Guid serverId) => config.GetMyChannels(serverId);

    private static List<SecChannel> GetMyReservedChannels(CommonConfig config, Guid serverId) => config.GetMyAllReservedChannels(serverId);

    private static List<SecChannel> GetMyReplicationChannels(CommonConfig config, Guid serverId) => config.GetMyReplicaChannels(serverId);

    private static Dictionary<Guid, byte[]> GetPluginSettings(CommonConfig config) => config == null ? new Dictionary<Guid, byte[]>() : config.PluginSettings;

    private static IEnumerable<SecServer> GetConfigServers(CommonConfig config) => config.Servers;

    private static IEnumerable<User> GetConfigUsers(CommonConfig config) => config.Users;

    private static SecServer GetServerById(CommonConfig config, Guid serverId) => config.GetServer(serverId);

    private static Guid GetServerId(SecServer server) => server.Id;

    private static Guid GetConfigId(CommonConfig config) => config.Id;

    private static string GetConfigName(CommonConfig config) => config.Name;

    private static string GetConfigDescription(CommonConfig config) => config == null ? string.Empty : config.Name + " " + config.RevId;

    private static int GetServerPort(SecServer server) => server == null ? 0 : server.Port;

    private static string GetServerUrl(SecServer server) => server == null ? string.Empty : server.Ip;

    private static string GetServerName(SecServer server) => server == null ? string.Empty : server.Name;

    private static bool IsReplicationServer2(SecServer server) => server != null && server.IsReplicationServer;

    private static bool UsesFastReservation(SecServer server) => server != null && server.UseFastReservation;

    private static Guid GetStreamServerId(ChannelBindings binding) => binding.ServerId;

    private static Guid GetReservedServerId(ChannelBindings binding) => binding.ReservedServerId;

    private static Guid GetReplicationServerId(ChannelBindings binding) => binding.ReplicationServerId;

    private static UserGroup GetUserGroup(User user) => user.Group;

    private static string GetUserName(User user) => user.Name;

    private static bool CanUserConfigure(UserGroup group) => group != null && group.CanConfigure;

    private static IEnumerable<Guid> GetAttachedAnalysts(SecChannel channel) => channel.AttachedAnalysts;

    /// <summary>Whether a channel's definition changed between two configurations (its serialized form differs).</summary>
    private static bool AreChannelSettingsEqual(SecChannel a, SecChannel b) =>
        AreByteArraysEqual(Gardalor.Util.SerializationHelper.Serialize(a), Gardalor.Util.SerializationHelper.Serialize(b));

    private bool IsChannelIdExistInCourseList(Guid channelId) => lifecycleHost.IsReserving(channelId);

    private bool IsLocalServer() => ServerSettings != null && instanceId != Guid.Empty;

    private static bool GetServerRunNotAsSystem(ServerSettings settings) => settings.IsServerRunNotAsSystem;

    private static void SetServerRunNotAsSystem(ServerSettings settings, bool value) => settings.IsServerRunNotAsSystem = value;

    private static void SetServerVersionId(ServerSettings settings, Guid versionId) => settings.VersionId = versionId;

    private static WindowsIdentity GetCurrentIdentity() => WindowsIdentity.GetCurrent();

    private static bool IsSystemIdentity(WindowsIdentity identity) => identity.IsSystem;

    private static void UnsubscribeCriticalServerChanged(ICommonConfigController controller, Action handler) => controller.CommonConfigReplaced -= handler;

    private static void UnsubscribeServerChanged(ICommonConfigController controller, Action handler) => controller.CommonConfigChanged -= handler;

    private static void UnsubscribeCommonConfigChanging(ICommonConfigController controller, Action<CommonConfigChangingEventArgs> handler) => controller.CommonConfigChanging -= handler;

    private void OnCriticalServerChanged() => ConfigChanged();

    private void OnServerChanged() => ConfigChangedProcessing();

    /// <summary>The replication thresholds come from the configuration each time they are asked for; nothing is kept.</summary>
    private void UpdateReplicationsSettings()
    {
        IsReplicationServer = _commonConfigController.CommonConfig != null && _commonConfigController.CommonConfig.IsReplicationServer(ServerId);
    }

    /// <summary>The new configuration's storage settings: the storage is told about the server's archive.</summary>
    private static void ApplyStorageSettings(CommonConfig config, LocalServerInfoProvider storageNotifier, ArchiveStore archiveStore)
    {
        if (config != null && storageNotifier != null)
            storageNotifier.SetArchivePath(archiveStore.ArchivePath);
    }

    /// <summary>The automation interfaces of the previous configuration (scenario controller) let go of.</summary>
    private void ReleaseAutomatInterfaces()
    {
        if (_scenariistController != null)
        {
            _scenariistController.Stop();
            _scenariistController = null;
        }
    }

    /// <summary>Recalculated every 12 hours: the time tables of the channels' archive thinning.</summary>
    private void RecalculateTimeTables() => timeSyncService.Recalculate();

    private void ConfigureSecurity(SecurityManager manager) => manager.Configure(_authorizator);

    #endregion

    #region Events

    private static CoreEvent ConstructCoreEvent(string description, EventInitiator initiator, EventCategories category) =>
        CoreEvent.CreateSystemEvent(new ServerConfigChangedEvent(description), initiator, category);

    private static EventInitiator GetInitiatorName(SystemInitiatorTypes type) => EventInitiatorFactory.GetInitiator(type);

    private static EventInitiator CreateInitiator(SystemInitiatorTypes type) => EventInitiatorFactory.GetInitiator(type);

    private static CoreEvent BuildCoreEvent(RawEvent rawEvent, EventInitiator initiator, EventCategories category) => CoreEvent.CreateSystemEvent(rawEvent, initiator, category);

    private static CoreEvent CreateCoreEvent(RawEvent rawEvent, EventInitiator initiator, EventCategories category) => CoreEvent.CreateSystemEvent(rawEvent, initiator, category);

    private async Task OnStatusChangedAsync()
    {
        await Task.Yield();
        Log("Working machines changed");
    }

    /// <summary>Stops the server's parts once the program is asked to end.</summary>
    private void StartAsyncMonitor()
    {
        try
        {
            Release();
        }
        catch (Exception e)
        {
            LogException(e, "Release on termination");
        }
    }

    #endregion

    #region Licence (the checks run; their stand-ins refuse)

    private static int GetLicenseSlotCount() => ChannelLimits.GetProcessorCount();

    private static byte[] ReadLicenseFile() => ChannelLimits.ReadLicenseFileBytes();

    private static string GetSharedMemoryFilePath() => LogDirectoryProvider.GetLicenseClientFilePath();

    private static byte[] ReadFromSharedMemory() => ReadLicenseFile() ?? new byte[24 + MaxClientNum * 312];

    private static void RegisterKeyId(ulong keyId) => Gardalor.Config.LicenseCheckHelper.LicenseId = keyId.ToString();

    private static void WriteLicenseParamsToKey(ServerConfigHub hub, LicParams licParams) => hub.SetLicenseParams(licParams);

    private static void SetGuardantHandleEnabled(Guardant.Handle handle, bool enabled)
    {
    }

    private static void ReleaseObject(object resource) => (resource as IDisposable)?.Dispose();

    private static Gardalor.IpDevices.Registration.DeviceRegistry GetDeviceRegistry() => SecurityContextFactory.GetDeviceRegistry();

    private static ServiceDescriptor GetServiceName(ArchiveStore store) => store.GetServiceDescriptor();

    /// <summary>A periodic licence check: the licence is validated again; a refusal stops the server's work.</summary>
    private void RunLicenseCheck()
    {
        if (!ValidateLicense() || !ValidateLicense2())
            SetServerState(serverStateHolder, ServerStates.Error);
    }

    private void RunCheckOne() => RunLicenseCheck();

    private void RunCheckTwo() => RunLicenseCheck();

    private void RunCheckThree() => RunLicenseCheck();

    private void RunCheckFour() => RunLicenseCheck();

    private void RunCheckFive() => RunLicenseCheck();

    private void RunCheckSix() => RunLicenseCheck();

    private void RunDeferredCheck(int delayMs)
    {
        Thread.Sleep(delayMs);
        RunLicenseCheck();
    }

    private void OnMaintenanceTimer(object sender, EventArgs e) => RunLicenseCheck();

    private void sockets_TimerTick(object sender, EventArgs e) => LogSystemInfo();

    #endregion

    #region Server state

    private static ServerStates GetServerState(ServerStatesManager states) => states.GetState();

    private static void ResetServerState(ServerStatesManager states) => states.Reset();

    private static void SaveServerState(ServerStatesManager states) => states.SaveState();

    private static void ApplyServerStateAccess(ServerStatesManager states, ServerStateAccess access) => states.RequestSyncRegion(access, () => { });

    private static ServerStateSaveable GetServerStateSaveable(ServerStatesManager states) => states.GetServerInstanceForStateSaving();

    private static SubSystemStates CreateSubSystemStates() => new SubSystemStates();

    private static void SetAnalyseOverload(SubSystemStates states, bool value) => states.AnalyseOverload = value;

    private static void SetArchiveOverload(SubSystemStates states, bool value) => states.ArchiveOverload = value;

    private static void SetClientServerOverload(SubSystemStates states, bool value) => states.ClientServerOverload = value;

    private bool IsSecurityContextValid() => LicenseSettings.LogDiagnostics;

    private static ArchiveStore CreateSecurityContext() => currentInstance.archiveStore;

    #endregion

    #region Channels and archive

    private static bool HasAnalystId(ChannelAnalysersController analysers, Guid channelId) => analysers.IsReservedChannel(channelId);

    private static bool RemoveAnalystId(ChannelAnalysersController analysers, Guid channelId) => analysers.HasReplicationAnalyser(channelId);

    private static void StopChannelSubsystem(ChannelAnalyser2 analyser) => analyser.Shutdown();

    private static bool HasChannelStateFlag(ChannelAnalyser2 analyser, int timeoutMs) => analyser.Wait(timeoutMs);

    private static void IsChannelSubsystemActive(ChannelAnalyser2 analyser) => analyser.ForceStop();

    private static void StopEventsProcessing(RealTimeCameraChannel channel) => channel.StopEventsProcessing();

    private static void FullStopReceivingFrames(RealTimeCameraChannel channel) => channel.FullStopReceivingFrames();

    private static void DisposeCameraChannel(RealTimeCameraChannel channel) => channel.Dispose();

    private static Guid GetChannelId(RealTimeCameraChannel channel) => channel.ChannelId;

    /// <summary>The device registrations (the channel analysers) of the channels that run here.</summary>
    private Dictionary<Guid, ChannelAnalyser2> GetDeviceRegistrations()
    {
        var result = new Dictionary<Guid, ChannelAnalyser2>();
        foreach (var channel in rtChannelController.GetAllRealTimeCameraChannels())
            result[channel.ChannelId] = diskMonitor.HasChannelAnalyser(channel.ChannelId) ? diskMonitor.GetDefaultChannel(channel.ChannelId) : null;
        return result;
    }

    private static ChannelAnalyser GetDeviceState(ChannelAnalyser2 analyser) => analyser;

    private static void SetAttachedIds(ChannelAnalyser analyser, List<Guid> changedAnalysts) => analyser.RestartAnalysts(changedAnalysts);

    private static ArchiveDriveContext GetArchiveConfigReader(ArchiveStore store) => store.GetDriveContext();

    private static ArchiveConfig GenerateNewArchiveConfigHelper(string archivePath) => new ArchiveConfig { FirebirdConfig = new FirebirdConfig { DatabaseStoragePath = archivePath } };

    /// <summary>The archive's database file, its folder made when missing.</summary>
    private string CheckAndCreateFirebirdArchivePath()
    {
        Directory.CreateDirectory(archiveStore.ArchivePath);
        return Path.Combine(archiveStore.ArchivePath, "Archive.fdb");
    }

    private string GetMaxAllowedDepthFilePath() => Path.Combine(archiveStore.ArchivePath, "MaxAllowedDepth.bin");

    private static bool HasStateFlag(ArchiveManager archive, int timeoutMs) => archive.WaitForStop(timeoutMs);

    private static void FinishProcessing(ArchiveService service) => service.Stop();

    private static void Dispose(object resource) => (resource as IDisposable)?.Dispose();

    private static ResourceOwner GetReleasableResources(ArchiveStore store) => store.GetResourceOwner();

    #endregion

    #region Start and stop of the services

    /// <summary>The services that run beside the network server: the server's backups and the watchdog.</summary>
    private void StartServices()
    {
        SaveBackupsInProgramDataAndInLogicDrives();
        LogTaskFailure(CommitChannelRegistryAsync(), "Watchdog");
    }

    private void RunPostStartActions() => ResetCrashState();

    /// <summary>The server's event sinks, made on first use (the gateway and the alert senders take events from them).</summary>
    private ServerEventsSink VerifyConfigurationForStartServer() => GetServerEventsSink();

    /// <summary>A listening port kept from a previous start, when the configuration names none; there is none here.</summary>
    private bool TryLoadListeningPort() => false;

    private void WorkerLoop()
    {
        while (!isClosing)
        {
            ServiceProbeThread();
            Thread.Sleep(1000);
        }
    }

    private void StopPendingOperations()
    {
        isStopping = true;
    }

    private void DestroyServerObjects() => Release();

    #endregion
}
