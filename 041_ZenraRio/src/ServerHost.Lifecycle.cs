/*
 * Runs the server's lifecycle: it resolves services and wires their events, starts the background
 * runner and shutdown, and reacts when the shared configuration changes or is replaced. Construct
 * must run before Run, because Run and the config handlers use the services and fields that
 * Construct fills. A config change is handled in two steps: the changing handler snapshots this
 * instance's channel lists, then ConfigChangedProcessing compares them with the new config to
 * decide the maintenance flag. A config replacement instead releases resources, schedules
 * validation and terminates with code 12. A crash counter file and a running-marker file, both
 * guarded by stateLock, hold crash state between process runs.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;
using Gardalor.Frozen.ConfigStorage;
using Gardalor.RealTimeFrameProviding;

#endregion

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
    public void Construct(IServiceLocator serviceLocator)
    {
        // Falls back to default arguments when parsing yields null, so the instance name passed to
        // the single-instance guard below always comes from some argument set.
        commandLineArgs = ParseCommandLineArgs() ?? CreateDefaultCommandLineArgs();
        _archiveStore = serviceLocator.Resolve<ArchiveStore>();
        var processLister = _archiveStore.GetProcessLister();
        // The guard runs before any service is resolved or started.
        configMonitor = new SingleInstanceGuard(processLister, GetInstanceName(commandLineArgs), staticLogger);
        configMonitor.Run();
        powerMonitor = serviceLocator.Resolve<FrameDecodingService>();
        licenseChecker = serviceLocator.Resolve<LicenseChecker>();
        problemReporter = serviceLocator.Resolve<ArchiveInfoService>();
        archiveService = serviceLocator.Resolve<ArchiveService>();
        channelDataSource = serviceLocator.Resolve<ChannelSubscriber>();
        timeSyncService = serviceLocator.Resolve<TimeSyncService>();
        archiveWriter = serviceLocator.Resolve<ArchiveWriter>();
        securityManager = serviceLocator.Resolve<SecurityManager>();
        _singleServerConfigReader = serviceLocator.Resolve<ISingleServerConfigReader>();
        eventLogger = serviceLocator.Resolve<ServerConfigStorage>();
        _commonConfigController = serviceLocator.Resolve<ICommonConfigController>();
        var generalConfigParamsReader = serviceLocator.Resolve<IGeneralConfigParamsReader>();
        _authorizator = serviceLocator.Resolve<IAuthorizator>();
        _channelsConfigReader = serviceLocator.Resolve<IChannelsConfigReader>();
        availabilityState = serviceLocator.Resolve<ConfigValue>();
        diskMonitor = serviceLocator.Resolve<ChannelAnalysersController>();
        serverStateHolder = serviceLocator.Resolve<ServerStatesManager>();
        lifecycleHost = serviceLocator.Resolve<ILifecycleHost>();
        licenseManager = serviceLocator.Resolve<ConfigControllerKey>();

        // Hard cast: if the registered controller is not a RealTimeChannelsManager, this throws
        // InvalidCastException and construction stops here.
        rtChannelController = (RealTimeChannelsManager)serviceLocator.Resolve<IRtChannelsController>();

        rtChannelController.RtChannelStoped += OnChannelRemoved;
        rtChannelController.RtChannelStarted += OnChannelChanged;

        channelRegistry = serviceLocator.Resolve<ChannelRegistry>();
        // The cast goes through object, so it compiles whatever type RouteKey is. At run time it
        // throws if the instance is not a ConfigSynchronizer. A null result stays null, which Run
        // checks for.
        configSynchronizer = (ConfigSynchronizer)(object)serviceLocator.Resolve<RouteKey>();

        var pluginConfigDataService = serviceLocator.Resolve<IPluginConfigDataService>();
        var ipDevicePackInfo = serviceLocator.Resolve<IpDevicePackInfo>();
        var pushSubsystem = serviceLocator.Resolve<PushSubsystem>();
        var serverReserving = serviceLocator.Resolve<IServerReserving>();
        var archiveEventsReader = serviceLocator.Resolve<IArchiveEventsReader>();
        var maintenanceService = serviceLocator.Resolve<MaintenanceService>();
        var monitoringService = serviceLocator.Resolve<MonitoringService>();

        alertDispatcher = serviceLocator.Resolve<AlertDispatcher>();

        // The start order matters. The config controller is initialized before LoadConfig, and the
        // services that depend on it are started in between.
        PluginHost.GetInstance().GetPushChannel().Initialize(pluginConfigDataService, pushSubsystem);
        licenseChecker.Start();
        _commonConfigController.Initialize();
        alertDispatcher.Start();
        maintenanceService.Start();
        monitoringService.Start();
        _commonConfigController.LoadConfig();

        // Uses the same archive store and availability state as the fields above, so the storage
        // notifier sees the same objects this host holds.
        var updateDependencies = new ServerUpdateDependencies(_singleServerConfigReader, availabilityState, ipDevicePackInfo,
                                                              _archiveStore, serverReserving);
        storageNotifier = updateDependencies.CreateStorageNotifier();

        // These handlers are attached only after LoadConfig returns, so a change raised
        // synchronously during that call reaches none of them.
        _commonConfigController.CommonConfigChanged += ConfigChangedProcessing;
        _commonConfigController.CommonConfigReplaced += ConfigChanged;
        _commonConfigController.CommonConfigChanging += CommonConfigControllerOnCommonConfigChanging;

        StatusChanged += OnStatusChanged;
    }

    /// <summary>
    /// Returns at once. The actual work runs in runner.Run2 on a long-running task, which is handed
    /// to TrackBackgroundTask.
    /// </summary>
    public void Run(IArchiveLogger appTerminator)
    {
        var runner = new ArchiveInfoRunner();
        runner.host = this;
        runner.archiveLogger = appTerminator;

        errorReporter = runner.archiveLogger;

        // Registered before ErrorLog is set up, so a terminate request that comes after this point
        // calls TerminateApp.
        errorReporter.AddCallbackAfterTerminateRequest(TerminateApp);

        ErrorLog.Register(this);
        ErrorLog.ShutdownCallback = ShutdownServices;

        var synchronizer = configSynchronizer;
        if (synchronizer != null)
        {
            synchronizer.Start();
        }

        // LongRunning asks the scheduler for a dedicated thread instead of a pool thread, because
        // Run2 is expected to run for a long time.
        TrackBackgroundTask(Task.Factory.StartNew(runner.Run2, TaskCreationOptions.LongRunning));
    }

    /// <summary>
    /// Builds a snapshot under replicationLock, with ioLock nested inside it. Whenever both locks
    /// are held, they are taken in that order.
    /// </summary>
    public ReplicationInfo GetReplicationInfo()
    {
        lock (replicationLock)
        {
            var replicationServerInfo = new ReplicationInfo();
            replicationServerInfo.ServerId = ServerId;

            if (replicationConfig != null)
            {
                replicationServerInfo.IsEnableManualReplication = replicationConfig.IsEnableManualReplication;
            }

            var commonConfig = _commonConfigController.CommonConfig;
            if (commonConfig != null)
            {
                // Thresholds stay at their default values when no common config is loaded yet.
                replicationServerInfo.ReplicationThreshold = commonConfig.GetReplicationThresholdOrDefault(ServerId);
                replicationServerInfo.ReplicationThresholdToMove = commonConfig.GetReplicationThresholdToMoveOrDefault(ServerId);
            }

            var archive = archiveContext;

            if (archive != null)
            {
                ArchiveServerInfo archiveServerInfo;

                if (archiveContext.GetMinMaxArchiveTimeForReplicationMaster(false, ArchiveChannelType.Undefined,
                                                                            out archiveServerInfo))
                {
                    // Each bound is copied only when the replication master query succeeds and the
                    // bound is non-null. Otherwise the frame times keep their defaults.
                    if (archiveServerInfo != null)
                    {
                        if (archiveServerInfo.MinArchiveTime != null)
                        {
                            replicationServerInfo.FirstReplicationFrameTime =
                                (DateTime) archiveServerInfo.MinArchiveTime;
                        }

                        if (archiveServerInfo.MaxArchiveTime != null)
                        {
                            replicationServerInfo.LastReplicationFrameTime =
                                (DateTime) archiveServerInfo.MaxArchiveTime;
                        }
                    }
                }

                // Divides by 1048576 (2^20) to convert bytes per second to megabytes per second.
                // For example, 5242880 becomes 5.0.
                replicationServerInfo.SaveSpeedMBytesPerSecond =
                    archive.GetSaveSpeedBytesPerSecond() / 1048576.0;
            } // if

            lock (ioLock)
            {
                var dict = problemReporter.GetArchiveServerInfos();

                replicationServerInfo.ReplicationServerInfoMap = new Dictionary<Guid, ArchiveServerInfo>();

                // The map lists only the other servers. This server's own entry is skipped, so a
                // map with three servers including this one yields two entries.
                foreach (var kvp in dict)
                {
                    if (kvp.Key != replicationServerInfo.ServerId)
                    {
                        replicationServerInfo.ReplicationServerInfoMap.Add(kvp.Key, kvp.Value);
                    }
                }
            } // lock

            return replicationServerInfo;
        } // lock
    }

    /// <summary>
    /// Returns true if the channel is bound to this server in the common config or is reserved
    /// here. Both checks are evaluated. The binding check assumes CommonConfig is non-null.
    /// </summary>
    public bool IsRelatedChannel(Guid channelId)
    {
        var isBoundToServer = _commonConfigController.CommonConfig.ChannelsBindings.ContainsKey(channelId) &&
                              _commonConfigController.CommonConfig.ChannelsBindings[channelId].ServerId == ServerId;

        var isReservedForServer = lifecycleHost.IsReserving(channelId);
        return isBoundToServer | isReservedForServer;
    }

    /// <summary>
    /// Creates the sink lazily under driveLock. Every later call returns the same instance.
    /// </summary>
    public ServerEventsSink GetServerEventsSink()
    {
        lock (driveLock)
        {
            var sink = serverEventsSink;
            if (sink == null)
            {
                sink = new ArchiveEventsSink(_serverSettings.GetMachineGuids(), _archiveStore.GetProcessLister());

                serverEventsSink = sink;
            }

            return sink;
        }
    }

    /// <summary>
    /// Routes system events to the server-wide system channel. Any other event goes to its
    /// channel's receiver only when that channel is live and has a ServerEventReceiver. In all
    /// other cases the event is dropped without notice.
    /// </summary>
    public void DistributeCoreEvent(CoreEvent coreEvent)
    {
        // System CoreEvent
        if (coreEvent.IsSystemEvent)
        {
            _serverRealTimeSystemEventsChannel.AddCoreEvent(coreEvent);
            return;
        }

        // Core event of specific channel
        var rtChannel = rtChannelController.GetRealTimeCameraChannel(coreEvent.ChannelId);
        if (rtChannel == null)
        {
            return;
        }

        var serverReceiver = rtChannel.EventReceiver as ServerEventReceiver;
        if (serverReceiver != null)
        {
            serverReceiver.AddCoreEvent(coreEvent);
        }
    }

    /// <summary>
    /// Only starts the shutdown thread and returns. A failure to start it is logged with an empty
    /// message and not rethrown.
    /// </summary>
    public void BeginShutdown()
    {
        try
        {
            StartThread(ShutdownSubsystems, "Shutdown");
        }
        catch (Exception ex)
        {
            HandleExceptionMessage(ex, "");
        }
    }

    public void StartMulticastListener(int port, string address)
    {
        try
        {
            // If creation throws, driverStatus keeps its previous value.
            driverStatus = MulticastListenerHost.Create(port, address);
        }
        catch (Exception ex)
        {
            HandleExceptionMessage(ex, "Can't start multicast listener");
        }
    }

    private static void EnsureRunningAsAdministrator()
    {
        bool isAdministrator;
        try
        {
            using (var identity = WindowsIdentity.GetCurrent())
            {
                isAdministrator = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
        catch (Exception ex)
        {
            HandleExceptionMessage(ex, "Can't check administrator rights");
            // If the rights check itself fails, the process is treated as an administrator, so
            // only a check that succeeds and answers "no" throws.
            isAdministrator = true;
        }

        if (!isAdministrator)
        {
            throw new InvalidOperationException("The server must be run with administrator rights");
        }
    }

    private static void ExitProcess(int exitCode)
    {
        // The terminating flag is set before Environment.Exit, so it is already true while the
        // exit runs.
        ErrorLog.IsTerminating = true;
        Environment.Exit(exitCode);
    }

    /// <summary>
    /// Polls every 6 seconds until isConnected becomes true. Every 360000 ms (six minutes, measured
    /// from thread start and then from each collection), it rebuilds the SMART info list for the
    /// archive drives.
    /// </summary>
    private void ServiceProbeThread()
    {
        var index = Environment.TickCount;
        const double serviceProbeMs = 6 * 60 * 1000;

        while (!isConnected)
        {
            if (Gardalor.NetStandardHacks.TimeOperations.IsTickInterval(index, serviceProbeMs))
            {
                index = Environment.TickCount;

                var checkDrives = ServerSettings.archiveDrivesList;
                var drives = new List<string>();
                var smartInfo = new List<DriveHardwareSmartInfo>();

                // Only fixed drives from the archive drive settings are included.
                if (checkDrives != null)
                {
                    foreach (var archiveDriveSetting in checkDrives)
                    {
                        if (archiveDriveSetting.Type == DriveType.Fixed)
                        {
                            drives.Add(archiveDriveSetting.Letter);
                        }
                    }
                }

                // The root of the archive path is always probed, even when it is not listed in the
                // settings.
                var systemDriverLetter = Path.GetPathRoot(_archiveStore.ArchivePath);
                if (!drives.Contains(systemDriverLetter))
                {
                    drives.Add(systemDriverLetter);
                }

                var windowsDriveLetter = GetWindowsSystemDrive();

                // The loop considers only the first drive, in descending name-value order, whose
                // name is a prefix of the Windows system drive. For example, "C:\" matches a
                // Windows drive of "C:\". That drive is added unless it is already listed, and the
                // loop ends in either case.
                foreach (var driver in DriveInfo.GetDrives().OrderByDescending(x => ChannelFilter.GetDriveNameValue(x)))
                {
                    var driverLetter = driver.Name;

                    if (!windowsDriveLetter.StartsWith(driverLetter, StringComparison.InvariantCulture))
                    {
                        continue;
                    }

                    if (drives.Contains(driverLetter))
                        break;

                    drives.Add(driverLetter);
                    break;
                }

                var hardwareSmartService = _archiveStore.GetHardwareSmartService();
                foreach (var systemDrive in drives)
                {
                    var info = hardwareSmartService.GetHarddrivesInfoByDriveLetter(systemDrive);
                    // Drives with no SMART data are left out, so the list can be shorter than the
                    // drive list.
                    if (info != null)
                    {
                        smartInfo.Add(info);
                    }
                }

                // The whole list reference is replaced rather than changed in place, so readers
                // see either the old list or the new one.
                _driveHardwareSmartInfo = smartInfo;
            }

            Thread.Sleep(6000);
        }
    }

    /// <summary>
    /// Runs before a config change and snapshots this instance's own, reserved and replica channel
    /// lists from the current config. If there is no current config, the lists stay cleared, and
    /// ConfigChangedProcessing later compares against empty lists.
    /// </summary>
    private void CommonConfigControllerOnCommonConfigChanging(
      CommonConfigChangingEventArgs commonConfigChangingEventArgs)
    {
        _myChannelsDefsOld.Clear();
        lifecycleHost.MyAllReservedChannelsDefsOld.Clear();
        _myReplicationChannelsDefsOld.Clear();
        if (_commonConfigController.CommonConfig != null)
        {
            var commonConfig = _commonConfigController.CommonConfig;
            _myChannelsDefsOld = commonConfig.GetMyChannels(instanceId);
            lifecycleHost.MyAllReservedChannelsDefsOld = commonConfig.GetMyAllReservedChannels(instanceId);
            _myReplicationChannelsDefsOld = commonConfig.GetMyReplicaChannels(instanceId);
        }
        if (commonConfigChangingEventArgs.SingleServerConfig != null)
        {
            LogSingleServerConfig(commonConfigChangingEventArgs.SingleServerConfig);
        }
    }

    private void SaveBackupsInProgramDataAndInLogicDrives() =>
        channelChanges.SaveBackupsInProgramDataAndInLogicDrives(ServerId, ServerSettings);

    /// <summary>
    /// Runs two separate try blocks, so a failure while clearing the shared-memory license data
    /// does not stop WriteLicenseParamsToKey.
    /// </summary>
    private void ClearKeyValues()
    {
        try
        {
            if (IsLocalServer())
            {
                var currentServerSetting = ServerSettings;
                {
                    var regLock = currentServerSetting;
                    // Locks on the ServerSettings instance that was read at entry, so all code
                    // locking the same settings object is serialized with this write.
                    lock (regLock)
                    {
                        if (licenseBuffer != null)
                        {
                            var info = ReadFromSharedMemory();
                            // Copies one 252-byte slice per client into the 312-byte record at
                            // offset 24 + i*312 + 60. For i = 1, source bytes 252 to 503 go to
                            // destination offset 396. The source buffer must hold MaxClientNum*252
                            // bytes.
                            for (var i = 0; i < MaxClientNum; i++)
                            {
                                Buffer.BlockCopy(licenseBuffer,
                                                 i * 252,
                                                 info,
                                                 24 + i * 312 + 60,
                                                 252);
                            }

                            File.WriteAllBytes(GetSharedMemoryFilePath(), info);
                        }

                        // Cleared even when it was already null, so a second call skips the file
                        // write.
                        licenseBuffer = null;
                    } // lock
                } // var regLock
            } // if

            isRunning = false;

            if (LicenseSettings.ProvideWiSecurity)
            {
                WriteLog(this, "ServerProbeThread is STOPPED.");
            }
        }
        catch (Exception ex)
        {
            HandleExceptionMessage(ex, "Can't clear key values");
        }

        try
        {
            WriteLicenseParamsToKey(credentialStore, LicenseParameters);
        }
        catch (Exception ex)
        {
            HandleExceptionMessage(ex, "Error in WriteLicenseParamsToKey");
        }
    }

    private void OnWorkingMachinesChanged()
    {
        // Copied to a local first, so an unsubscribe between the check and the call cannot cause a
        // null invocation.
        var eHandler = eventHandlers;
        eHandler?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Handles a full config replacement. It releases resources, marks the license as invalid and
    /// reloading, queues validation of the new config to run once it is applied, and then requests
    /// termination with exit code 12.
    /// </summary>
    private void ConfigChanged()
    {
        var configValidator = new ConfigValidator();
        configValidator.host = this;
        configValidator.newConfig = null;
        if (_commonConfigController.CommonConfig != null)
        {
            configValidator.newConfig = _commonConfigController.CommonConfig;
        }

        isMaintenance = false;

        logger.Info("Config changed - Release()");
        Release();
        logger.Info("Config changed");

        isLicenseValid = false;
        _isReloading = true;

        // Validation is registered before Terminate, so it is already queued when the termination
        // request is made.
        _commonConfigController.ExecuteAfterConfigApplied(configValidator.ValidateConfig);
        errorReporter.Terminate(12, "Configuration changed");
    }

    private void ConfigChangedProcessing()
    {
        var newConfig = (CommonConfig) null;
        if (_commonConfigController.CommonConfig != null)
        {
            newConfig = _commonConfigController.CommonConfig;
        }

        // Maintenance is set only when an earlier config exists and the new one is missing or
        // differs in its machine guids, own channels, reserved channels or replica channels. The
        // first config ever applied never sets it.
        isMaintenance = false;

        if (_oldCommonConfig == null)
        {
            isMaintenance = false;
        }
        else
        {
            if (newConfig == null
               || !_oldCommonConfig.GetMachineGuids().SequenceEqual(newConfig.GetMachineGuids())
               || !_myChannelsDefsOld.SequenceEqual(newConfig.GetMyChannels(instanceId))
               || !lifecycleHost.MyAllReservedChannelsDefsOld.SequenceEqual(newConfig.GetMyAllReservedChannels(instanceId))
               || !_myReplicationChannelsDefsOld.SequenceEqual(newConfig.GetMyReplicaChannels(instanceId)))
            {
                isMaintenance = true;
            }
        }

        logger.Info("Config changed - ReleaseAutomatInterfaces()");
        ReleaseAutomatInterfaces();

        logger.Info("Config changed - UpdateReplicationsSettings()");
        lock (archiveLock)
        {
            // Replication settings are updated under archiveLock.
            UpdateReplicationsSettings();
        }

        logger.Info("Config changed - distribute core event");
        var coreEvent = ConstructCoreEvent(GetConfigDescription(newConfig),
                                           GetInitiatorName(SystemInitiatorTypes.UNDEFINED),
                                           EventCategories.None);

        DistributeCoreEvent(coreEvent);

        // The sink is refreshed only if GetServerEventsSink has already created it. A sink created
        // later is built from the current machine guids.
        if (serverEventsSink != null)
        {
            serverEventsSink.RePopulateSenders(newConfig);
        }

        LogTaskFailure(alertDispatcher.RePopulateSenders(newConfig), "Alert senders update failed");

        _isConfigApplied = true;

        // The new config becomes the baseline for the next comparison, and it is then passed on to
        // apply the storage settings.
        _oldCommonConfig = newConfig;

        ApplyStorageSettings(_oldCommonConfig, storageNotifier, _archiveStore);
    }

    /// <summary>
    /// Uses a strict comparison: a count equal to ExpiredProblemCode is not yet over the limit.
    /// </summary>
    private bool IsErrorLimitExceeded()
    {
        return errorCount > ExpiredProblemCode;
    }

    IEnumerable<RealTimeCameraChannel> IChannelHost.GetServerRealtimeCameraChannels()
    {
        // Returns an empty list when called before Construct has set the controller.
        if (rtChannelController == null)
        {
            return new List<RealTimeCameraChannel>();
        }

        return rtChannelController.GetAllRealTimeCameraChannels();
    }

    private void OnStatusChanged(object sender, EventArgs e)
    {
        // Fire-and-forget: the event handler returns at once while OnStatusChangedAsync runs on
        // the thread pool.
        Task.Run(() => OnStatusChangedAsync());
    }

    private void TerminateApp(int exitCode)
    {
        try
        {
            // The catch only covers a failure to queue the task. Exceptions thrown inside
            // StartAsyncMonitor do not reach it.
            Task.Run(() => StartAsyncMonitor()).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            CreateLogger("ServerHost").Error(ex, "Can't start async monitor");
        }
    }

    private bool IsRunningMarkerPresent()
    {
        return File.Exists(AppPaths.RunningMarkerPath);
    }

    /// <summary>
    /// Reads the counter as decimal text, adds one and writes it back, all under stateLock. A
    /// missing file counts as 0, so the first crash writes 1, and a stored "3" becomes "4".
    /// </summary>
    private void IncrementCrashCounter()
    {
        lock (stateLock)
        {
            if (File.Exists(AppPaths.CrashCounterPath))
            {
                try
                {
                    using (var stream = new MemoryStream(File.ReadAllBytes(AppPaths.CrashCounterPath)))
                    using (var reader = new StreamReader(stream))
                    {
                        errorCount = int.Parse(reader.ReadToEnd());
                    }
                }
                catch (Exception ex)
                {
                    HandleExceptionMessage(ex, "Can't read crash counter");
                    // An unreadable counter file is deleted before rethrowing, so the next call
                    // starts again from 1.
                    File.Delete(AppPaths.CrashCounterPath);
                    throw;
                }
            }
            else
            {
                errorCount = 0;
            }

            errorCount++;

            using (var stream = new MemoryStream())
            {
                // The writer is disposed before ToArray, which flushes its buffer. Without this,
                // the stream would still be empty when it is written to the file.
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(errorCount);
                }

                File.WriteAllBytes(AppPaths.CrashCounterPath, stream.ToArray());
            }
        }
    }

    /// <summary>
    /// Deletes both crash files under the same lock used by IncrementCrashCounter. File.Delete does
    /// not throw when a file is already missing.
    /// </summary>
    public void ResetCrashState()
    {
        WriteLog(this, "Crash state reset");

        lock (stateLock)
        {
            try
            {
                File.Delete(AppPaths.CrashCounterPath);
                File.Delete(AppPaths.RunningMarkerPath);
            }
            catch (Exception ex)
            {
                HandleExceptionMessage(ex, "");
            }
        }
    }

    protected bool AllowsConcurrentUse => false;
}
