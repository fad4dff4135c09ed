/*
 * Starts the server in a fixed order and shuts down the startup early on failure. First it
 * releases resources when restarting, checks for a single instance, reads flag files and validates
 * the license. Then it loads settings and the common configuration, takes this server's channels,
 * drops channels over the license limits and counts the licenses in use. After that it starts the
 * archive, the channels, the multicast controller, event processing and the two streaming servers,
 * and finally arms license timers with randomized periods. _isExternalRunMode selects the
 * restart-only branches and is cleared at the end, and licenseLock guards the channel definitions
 * and license counters shared with the channel start-up methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{

    #region Methods

    /// <summary>
    /// Запуск сервера
    /// </summary>
    private void InitializeServer()
    {
        // In external run mode the resources taken from sdkContext are released before anything
        // else is created, so the restart does not begin while they are still held.
        if ( _isExternalRunMode )
        {
            Log( "Is in try restart mode." );
            WriteEventToLog( this, "Is in try restart mode." );
            ReleaseResources( GetReleasableResources( sdkContext ) );
        }

        // When another instance is detected the state becomes Disabled and the method returns
        // before any timer, archive or channel is created.
        if ( CheckSingleInstanceServer() )
        {
            SetServerState( serverStateHolder, ServerStates.Disabled );
            Log( "Server already running. Exiting." );
            WriteEventToLog( this, "Server already running. Exiting." );

            return;
        }

        // Both modes depend only on whether a file exists under the root folder; its contents are
        // never read. Test mode later divides the timer periods by 100 or 10000.
        LicenseSettings.IsVerboseMode = FileExists( CombinePaths( GetRootFolder(), Module.y<string>( 2454732469u ) ) );
        LicenseSettings.IsTransferTestMode = FileExists( CombinePaths( GetRootFolder(), Module.z<string>( 3242318368u ) ) );

        // The checks short-circuit: a state already in Error skips both validations, and
        // ValidateLicense2 runs only if ValidateLicense passed. Any failure leaves the state at
        // Error and stops startup.
        if ( GetServerState( serverStateHolder ) == ServerStates.Error || !ValidateLicense() || !ValidateLicense2() )
        {
            SetServerState( serverStateHolder, ServerStates.Error );
            return;
        }

        // A null result from the config reader is replaced by generated settings, so ServerContext
        // always receives a non-null object here.
        _serverSettings = GetServerSettings( _singleServerConfigReader );
        if ( _serverSettings == null )
        {
            _serverSettings = GenerateServerSettings( eventLogger );
        }
        ServerContext.SetNewServerSettings( _serverSettings );

        Log( Module.y<string>( 2852438336u ) );
        WriteEventToLog( this, Module.y<string>( 2852438336u ) );

        if ( _isExternalRunMode )
        {
            // Network folders are shared only on the restart path.
            ShareNetworkFolders();
        }
        else
        {
            WriteEventToLog( this, "Is not external run mode" );
        }

        var commonInstance = GetStreamChannelsHolder( sdkContext );
        // readLock holds a five-minute timer that calls sockets_TimerTick and is started right
        // away.
        readLock = commonInstance.AddTimer( TimeSpan.FromMinutes( 5 ), Gardalor.SDKCommon.DefaultPluginDispatcherPriority, sockets_TimerTick, frameSource );
        readLock.Start();
        // Like the flags above, these two depend only on whether a file exists under the root
        // folder.
        isArchiveEnabled = File.Exists( Path.Combine( AppInfo.GetRootFolder(), Module.w<string>( 323351761u ) ) );
        isAutoStart = File.Exists( Path.Combine( AppInfo.GetRootFolder(), Module.w<string>( 3433069590u ) ) );

        // Throughput statistics are gathered only if statistics logging is enabled or the archive
        // flag file exists. All the last-seen counters start at zero, so the first one-second tick
        // measures from zero. The two FlowPerSecondStatistics objects average over 5000 ms and
        // 30000 ms windows.
        if ( ErrorLog.IsStatisticsEnabled() || isArchiveEnabled )
        {
            var throughputTestingTimerHandler = new StatisticsState();
            throughputTestingTimerHandler.host = this;
            ErrorLog.ConfigureLogger( Module.z<string>( 3024458438u ), Module.y<string>( 2064397291u ) );
            throughputTestingTimerHandler.logger = ErrorLog.GetLogger( Module.v<string>( 1328440381u ) );
            throughputTestingTimerHandler.lastFrameCount = 0;
            throughputTestingTimerHandler.lastShrinkedCount = 0;
            throughputTestingTimerHandler.lastCurrentCount = 0;
            throughputTestingTimerHandler.lastFreeBytes = 0;
            throughputTestingTimerHandler.lastTotalCount = 0;
            throughputTestingTimerHandler.frameRateCounter = new FrameRateCounter();
            throughputTestingTimerHandler.avgShrinkedFramesSpeedIn5Sec = new FlowPerSecondStatistics( 5000, 100000 );
            throughputTestingTimerHandler.avgShrinkedFramesSpeedIn30Sec = new FlowPerSecondStatistics( 30000, 100000 );
            writeLock = commonInstance.AddTimer( TimeSpan.FromMilliseconds( 1000 ), Gardalor.SDKCommon.DefaultPluginDispatcherPriority, throughputTestingTimerHandler.OnTimerElapsed, frameSource );
        }

        // A missing common configuration ends startup with an exception. This happens after the
        // timers above have already been added.
        if ( !_commonConfigController.ConfigExists )
        {
            throw new GardalorException( Module.w<string>( 1065069891u ) );
        }
        Console.WriteLine( "Чтение конфигурации" );
        ErrorReporter.WriteInfoLogMessageStatically( this, "Чтение конфигурации" );
        // The configuration must be loaded here, because every channel, replication and license
        // lookup below reads from it.
        serverStateHolder.LoadConfig();
        Console.WriteLine( "Конфигурация прочитана" );

        ErrorReporter.WriteInfoLogMessageStatically( this, string.Format( "Получены данные из обшего конфигурационного файла конфига: {0}", serverStateHolder.GetConfigFile() ) );

        IsReplicationServer = _commonConfigController.GetCommonConfig().IsReplicationServer( ServerId );
        ErrorLog.GetLogger( Module.y<string>( 1308399678u ) ).LogInfo( string.Format( "IsReplicationServer = {0}", IsReplicationServer ) );

        // The channel list is assigned under licenseLock, the same lock held around StartChannels
        // and ApplyChannelChanges below.
        lock ( licenseLock )
        {
            _myChannelsDefs = _commonConfigController.GetCommonConfig().GetServerChannels( ServerId );
        }

        _myReplicationChannelsDefs = _commonConfigController.GetCommonConfig().GetReplicationChannels( ServerId );

        // Reserved channels are handed to lifecycleHost, which then provides
        // MyAllReservedChannelsDefs for the camera count below.
        List<SecChannel> reservedChannels = _commonConfigController.GetCommonConfig().GetServerReservedChannels( ServerId );
        lifecycleHost.FillMyReservedChannels( reservedChannels );

        // Channels over the license limits are removed from the common configuration before the
        // used licenses are counted, so the count reflects the trimmed configuration.
        DisableExcessChannels();

        UsedLicenses = LicenseCheckHelper.GetUsedLicParams( _commonConfigController.GetCommonConfig(), ServerId );
        ErrorReporter.WriteInfoLogMessageStatically( this, string.Concat( Module.z<string>( 1542899369u ), LicenseCheckHelper.GetLicLogStr( UsedLicenses ) ) );

        Console.WriteLine( Module.y<string>( 3185399679u ) );
        ErrorReporter.WriteInfoLogMessageStatically( this, Module.v<string>( 2971263476u ) );
        lock ( licenseLock )
        {
            // The stored camera count is own channels plus all reserved channels plus the matching
            // entry of channelIds. For example, 10 own, 2 reserved and an entry of 1 store 13
            // under MaxCameras.
            randomOffsetsB[LicenseParameters.MaxCameras] = _myChannelsDefs.Count + lifecycleHost.MyAllReservedChannelsDefs.Count() + channelIds[LicenseParameters.MaxCameras];
        }

        // The archive is started only on the restart path. Otherwise the channels are just
        // registered in the archive.
        if ( _isExternalRunMode )
        {
            Console.WriteLine( Module.v<string>( 4017085668u ) );
            ErrorReporter.WriteInfoLogMessageStatically( this, Module.w<string>( 3350983749u ) );
            StartArchive();
        }
        else
        {
            RegisterChannelsInArchive();
        }

        // Servers count plus the MaxServers entry of noiseX is stored under MaxServers in noiseY.
        noiseY[LicenseParameters.MaxServers] = _commonConfigController.GetCommonConfig().ServersCount + noiseX[LicenseParameters.MaxServers];
        Console.WriteLine( Module.w<string>( 2293584181u ) );
        ErrorReporter.WriteInfoLogMessageStatically( this, Module.w<string>( 2293584181u ) );

        if ( _isExternalRunMode )
        {
            // A running archive is stopped first, so Start is always called on a stopped archive.
            if ( archiveContext.GetState() != ArchiveSystemState.Stopped )
            {
                Console.WriteLine( Module.y<string>( 184178954u ) );
                ErrorReporter.WriteInfoLogMessageStatically( this, Module.y<string>( 1840058285u ) );
                archiveContext.Stop();
                Console.WriteLine( Module.z<string>( 3477430783u ) );
                ErrorReporter.WriteInfoLogMessageStatically( this, Module.v<string>( 2715551595u ) );
            }
            archiveContext.Start();
            Console.WriteLine( Module.v<string>( 2730165648u ) );
            ErrorReporter.WriteInfoLogMessageStatically( this, Module.v<string>( 2730165648u ) );
        }

        Console.WriteLine( Module.u<string>( 4080039761u ) );
        ErrorReporter.WriteInfoLogMessageStatically( this, Module.z<string>( 524027305u ) );

        if ( _isExternalRunMode )
        {
            // A saved replication config is taken only when its ArchiveId matches the current
            // archive; otherwise replicationConfig keeps its value. Any exception is logged and
            // swallowed, so the channels still start.
            if ( IsReplicationServer )
            {
                lock ( replicationLock )
                {
                    try
                    {
                        ArchiveReplicationConfig archiveReplicationConfig = ArchiveReplicationConfig.Deserialize( AppPaths.GetConfigFolder4() );
                        if ( archiveReplicationConfig != null && archiveReplicationConfig.ArchiveId == archiveContext.CurrentArchive.ArchiveId )
                        {
                            replicationConfig = archiveReplicationConfig;
                        }
                    }
                    catch ( Exception exc )
                    {
                        ErrorLog.LogException( exc, "" );
                    }
                }
            }

            // On the restart path all channels start. Otherwise channel changes are applied only
            // in maintenance mode, and when neither holds nothing happens here.
            lock ( licenseLock )
            {
                StartChannels();
            }
        }
        else if ( isMaintenance )
        {
            lock ( licenseLock )
            {
                ApplyChannelChanges();
            }
        }

        Console.WriteLine( Module.y<string>( 3279938298u ) );
        ErrorReporter.WriteInfoLogMessageStatically( this, Module.y<string>( 3279938298u ) );

        // The controller is needed only when some channel is enabled. A new one is built on the
        // restart path or when none exists; otherwise the existing one is restarted.
        if ( HasEnabledChannels )
        {
            if ( _isExternalRunMode || _scenariistController == null )
            {
                ErrorReporter.WriteInfoLogMessageStatically( this, "Start ScenariistController" );
                try
                {
                    var gorizontAdapter = sdkContext.GetGorizontAdapter();
                    // A port is registered only if it is positive, so zero disables it.
                    if ( _commonConfigController.GetCommonConfig().MulticastPort > 0 )
                    {
                        gorizontAdapter.RegisterPort( _commonConfigController.GetCommonConfig().MulticastPort, Module.w<string>( 3055296191u ) );
                    }
                    if ( _commonConfigController.GetCommonConfig().MulticastAltPort > 0 )
                    {
                        gorizontAdapter.RegisterPort( _commonConfigController.GetCommonConfig().MulticastAltPort, Module.w<string>( 4092701879u ) );
                    }
                    _scenariistController = new ChannelManager( sdkContext, _channelsConfigReader, "GorizontScenariistControllerPlugin", ServerSettings.MulticastInterfaceMacAddress, _commonConfigController.GetCommonConfig().MulticastPort );
                    _scenariistController.Start();
                }
                catch ( OutOfMemoryException )
                {
                    throw;
                }
                catch ( Exception exc )
                {
                    ErrorReporter.LogException( this, exc, "Exception has occured" );
                }
            }
            else
            {
                _scenariistController.Restart();
            }
        }

        Console.WriteLine( "Запуск слушателя событий от движка обработки кадров" );
        ErrorReporter.WriteInfoLogMessageStatically( this, "Запуск слушателя событий от движка обработки кадров" );

        RealTimeCameraChannel.RunEventProcessorsThreads();

        Console.WriteLine( "Запуск сервиса обработки видео и аудиоконтента" );
        ErrorReporter.WriteInfoLogMessageStatically( this, Module.y<string>( 618738266u ) );

        // Despite its name, this call creates and starts the ONVIF server, and only when RTSP is
        // enabled.
        StartSyncService();

        // Despite its name, this call creates the RTSP server host, and only when ONVIF is
        // enabled.
        StartWebServer();

        // One Random instance supplies the jitter for every license period below. rand.Next(n)
        // returns 0 to n-1 and throws if n is negative, so ExpiredProblemCode must not be
        // negative.
        Random rand = new Random();

        // The period is (ExpiredProblemCode + r) minutes in milliseconds, with r drawn from 0 to
        // ExpiredProblemCode-1.
        int interval = (ExpiredProblemCode + rand.Next( ExpiredProblemCode ))
                       * 60 * 1000;

        if ( LicenseSettings.IsTransferTestMode )
        {
            interval /= 100;
        }
        // Due time and period are equal, so the first verification comes one full interval after
        // startup. Keeping the timer in LicenseVerifier keeps it referenced so it is not
        // collected.
        LicenseVerifier.HeartbeatTimer = new Timer( LicenseVerifier.VerifyLicense, null, interval, interval );

        // Any earlier maintenance timer is stopped before it is replaced, so a repeated
        // initialization does not leave two running. The new one fires every 13 min 6 s.
        if ( secondaryLock != null )
        {
            secondaryLock.Stop();
        }

        if ( LicenseSettings.IsVerboseMode )
        {
            ErrorReporter.WriteInfoLogMessageStatically( this, "Starting IdleProvider" );
        }
        secondaryLock = commonInstance.AddTimer( new TimeSpan( 0, 13, 6 ), Gardalor.SDKCommon.DefaultPluginDispatcherPriority, OnMaintenanceTimer, DispatcherContext.storageHandle );

        // As a background thread, the worker does not keep the process alive on exit.
        workerThread = new Thread( WorkerLoop ) { IsBackground = true, Name = Module.u<string>( 4119777151u ) };
        workerThread.Start();

        Console.WriteLine( Module.w<string>( 1880043664u ) );
        ErrorReporter.WriteInfoLogMessageStatically( this, Module.v<string>( 335840505u ) );

        // (60 + r) minutes: for r = 15 that is 75 min = 4,500,000 ms, and in test mode 45,000 ms.
        int stateCheckInterval = (60 + rand.Next( ExpiredProblemCode )) * 60 * 1000;
        if ( LicenseSettings.IsTransferTestMode )
        {
            stateCheckInterval /= 100;
        }

        // One day per 60 minutes of the base value: for r = 0 that is 86,400,000 ms (24 h), and in
        // test mode 8,640 ms. The product fits in int only while 60 + r is at most 1491.
        int licenseExpirationCheckInterval = (60 + rand.Next( ExpiredProblemCode )) * 60 * 1000 * 24;
        if ( LicenseSettings.IsTransferTestMode )
        {
            licenseExpirationCheckInterval /= 10000;
        }

        LicenseVerifier.ValidationTimer = new Timer( OnStateCheckTick, null, stateCheckInterval, stateCheckInterval );
        LicenseVerifier.CheckTimer = new Timer( OnLicenseExpirationCheck, null, licenseExpirationCheckInterval, licenseExpirationCheckInterval );

        // Exceeding the inter-server reserving limit only reports a problem; no channel is changed
        // here.
        if ( LicenseCheckHelper.ServerHasInterserverReservingLicenseError( _commonConfigController.GetCommonConfig(), ServerId, LicenseParameters.MaxReservedChannels ) )
        {
            ServerProblemReporter.Report( ServerProblems.InterserverReservingChannelsLimitExceeded );
        }

        // Reserved channels over the license count are only logged.
        if ( lifecycleHost.MyReservedChannelsCalledUsedLicenceCount( LicenseParameters.MaxReservedChannels ) )
        {
            ErrorReporter.WriteInfoLogMessageStatically( this, "license error" );
        }

        // (40 + r) minutes, divided by 100 in test mode, as with the periods above.
        var timeIntervalForInterserverStaticticGatherTimer = (40 + rand.Next( ExpiredProblemCode )) * 60 * 1000;
        if ( LicenseSettings.IsTransferTestMode )
        {
            timeIntervalForInterserverStaticticGatherTimer /= 100;
        }

        LicenseVerifier.RetryTimer = new Timer( LicenseVerifier.ValidateLicenseOnTimer, null, timeIntervalForInterserverStaticticGatherTimer, timeIntervalForInterserverStaticticGatherTimer );

        // Clearing the flag makes any later call skip the restart-only branches.
        if ( _isExternalRunMode )
        {
            _isExternalRunMode = false;
        }
    }

    /// <summary>
    /// When the license parameters are invalid, this logs, reports LicenseInvalid and returns
    /// false, and InitializeServer then sets the Error state.
    /// </summary>
    private bool ValidateLicense2()
    {
        if ( IsLicenseParamsInvalid( credentialStore, LicenseParameters ) )
        {
            Log( Module.v<string>( 3453459132u ) );
            WriteEventToLog( this, Module.y<string>( 2721357611u ) );
            ReportServerProblem( ServerProblems.LicenseInvalid );
            return false;
        }

        return true;
    }

    /// <summary>
    /// Проверка на то, что серверу надо отключить часть каналов, если лимиты лицензий не позволяют поддерживать столько камер
    /// </summary>
    private List<SecChannel> GetChannelsToDisable( LicParams licParams, CommonConfig config )
    {
        // GetExcessChannelsByGuid maps each channel id over the limits to a count. Each id is
        // looked up in the channel config, added to one log line as name, id and count, and
        // collected into the result.
        var channelsForDisable = new List<SecChannel>();
        var chansCountWithProblem = GetExcessChannelsByGuid( licParams, config, instanceId );

        // An empty map returns an empty list and writes no log line.
        if ( chansCountWithProblem.Count == 0 )
        {
            return new List<SecChannel>();
        }

        var str = "Disable Channels: ";

        foreach ( Guid guid in chansCountWithProblem.Keys )
        {
            var channelDef = FindChannelById( GetChannelsConfig( config ), guid );

            str = ConcatStrings( str, FormatThreeValues( "{0} ({1}) - {2}; ", GetChannelName( channelDef ), guid, chansCountWithProblem[guid] ) );
            channelsForDisable.Add( channelDef );
        }
        WriteEventToLog( this, str );
        return channelsForDisable;
    }

    private void DisableExcessChannels()
    {
        try
        {
            // stateLock is held while each listed channel is removed from the channel config and
            // its id removed from ChannelsBindings. An exception is logged as a warning and
            // swallowed, so removals already done before it stay done.
            lock ( stateLock )
            {
                List<SecChannel> channelsForDisable = GetChannelsToDisable( LicenseParameters, _commonConfigController.GetCommonConfig() );
                if ( channelsForDisable.Count > 0 )
                {
                    foreach ( SecChannel channelForDisable in channelsForDisable )
                    {
                        RemoveChannel( GetChannelsConfig( _commonConfigController.GetCommonConfig() ), GetChannelId( channelForDisable ) );
                        _commonConfigController.GetCommonConfig().ChannelsBindings.Remove( GetChannelId( channelForDisable ) );
                    }
                }
            }
        }
        catch ( Exception exc )
        {
            WriteWarningToLog( exc, Module.u<string>( 3646239543u ) );
        }
    }

    private static bool IsSpecialFlagSet()
    {
        // An MD5 hash of a file under the root folder is compared with a fixed string, so the
        // result depends only on the exact file contents.
        string fileHash = ComputeFileMd5( CombinePaths( GetRootFolder(), Module.z<string>( 1637915801u ) ) );
        return AreStringsEqual( Module.u<string>( 2323310132u ), fileHash );
    }

    private void StartSyncService()
    {
        // Returns when RTSP is disabled or eventBridge already exists, so at most one ONVIF server
        // is created. Authorization is checked for the port before the server is built.
        if ( !IsRtspEnabled( GetRtspSettings( ServerSettings ) ) )
        {
            return;
        }
        if ( eventBridge != null )
        {
            return;
        }

        int port = GetRtspPort( GetRtspSettings( ServerSettings ) );
        bool mjpegEnabled = IsMjpegEnabled( GetRtspSettings( ServerSettings ) );
        string message = FormatTwoValues( Module.z<string>( 3990155401u ), mjpegEnabled, port );
        Log( message );
        WriteEventToLog( this, message );
        CheckAuthorization( GetAuthorizatorHolder( sdkContext ), port, Module.y<string>( 4225013149u ) );

        OnvifService onvifService = CreateOnvifService( _authorizator, GetOnvifSettings( ServerSettings ) );
        eventBridge = CreateOnvifServer( archiveWriter, powerMonitor, onvifService, _channelsConfigReader, mjpegEnabled, port, 30000 );
        StartOnvifServer( eventBridge );
    }

    private void StartWebServer()
    {
        // Returns when ONVIF is disabled or a host already exists, so repeated initialization
        // keeps the first RTSP host. The server is built on the port field and 18080.
        if ( !IsOnvifEnabled( GetOnvifSettings( ServerSettings ) ) )
        {
            return;
        }
        if ( smartInfoCollector != null )
        {
            return;
        }

        WriteEventToLog( this, Module.v<string>( 2674836155u ) );
        RtspServer rtspServer = CreateRtspServer( port, 18080, instanceId, GetRtspSettings( ServerSettings ),
            GetOnvifPlainPassword( GetOnvifSettings( ServerSettings ) ), _channelsConfigReader, rtChannelController );

        smartInfoCollector = CreateRtspServerHost( rtspServer );
    }

    public void OnStateCheckTick( Object stateInfo )
    {
        // Work happens only after LicenseVerifier has raised its system event; the verbose flag
        // adds just a log entry.
        if ( LicenseVerifier.IsSystemEventRaised )
        {
            if ( LicenseSettings.IsVerboseMode )
            {
                WriteEventToLog( this, "Запрос лицензии ES на LS " );
            }

            RunWatchdogSix();
        }
    }

    public void OnLicenseExpirationCheck( Object stateInfo )
    {
        // Missing license parameters or no time limit means nothing is checked. The limit is
        // compared with local time, and once it has passed each tick logs again, reports the
        // problem cast from ExpiredProblemCode and sends supervisor event 12.
        if ( LicenseParameters == null )
        {
            return;
        }
        if ( GetLicenseTimeLimit( LicenseParameters ).HasValue )
        {
            // проверяем дату окончания действия лич лицензии
            if ( GetLicenseTimeLimit( LicenseParameters ).Value < DateTime.Now )
            {
                Log( String.Format( "Дата окончания использования лицензии: {0} и обработка лицензии за [текущий час] интервал остановлена",
                    GetLicenseTimeLimitText( LicenseParameters ) ) );
                WriteEventToLog( this, String.Format( "Дата окончания использования лицензии: {0} и обработка лицензии [текущий час] интервал завершена",
                    GetLicenseTimeLimitText( LicenseParameters ) ) );
                ReportServerProblem( (ServerProblems)ExpiredProblemCode );

                // фиксируем отправку сообщения
                ReportSupervisorEvent( errorReporter, 12, String.Format( "Закончилась лицензия сервера {0}", GetLicenseTimeLimitText( LicenseParameters ) ) );
            }
        }
    }

    private List<int> GetCameraIndices()
    {
        var result = new List<int>();
        // With protection present, key numbers are read from 0 upward until the read clears
        // isNumExists, and the value from that final read is dropped. Otherwise the list is a copy
        // of GetProtectionCodes.
        if ( IsProtectionPresent() )
        {
            bool isNumExists = true;
            int keyNum = 0;
            while ( isNumExists )
            {
                int cpu = ReadProtectedData( guardantHandle, keyNum++, ref isNumExists );
                if ( isNumExists )
                {
                    result.Add( cpu );
                }
            }
        }
        else
        {
            result = new List<int>( GetProtectionCodes() );
        }
        return result;
    }

    #endregion

}
