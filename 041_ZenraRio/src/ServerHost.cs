/*
 * Holds the server host's shared state: flags, channel definition lists, lock objects and
 * references to services. Small accessors read or write parts of that state, each under its own
 * lock object. Every locked accessor follows the same pattern: fj receives a lockTaken flag by
 * reference, and fk runs in the finally block only when that flag is true afterward, so the two
 * calls stay paired even if the body throws. Volatile flags such as isStarted are read and written
 * with no lock at all. The StatusChanged event is kept up to date lock-free through
 * compare-and-swap. A static constructor configures logging and fills two 1000-entry integer
 * tables before any instance is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Aladdin.HASP;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
    /// <summary>
    /// Backing delegate for StatusChanged; only the add and remove accessors write it, through
    /// compare-and-swap rather than any of the lock objects.
    /// </summary>
    private EventHandler eventHandlers;

    private const int ExpiredProblemCode = 10;

    private const int retryLimit = 5;

    private const int statusPollSeconds = 5;

    public event EventHandler StatusChanged
    {
        add
        {
            // Reads the current delegate, builds a combined one, and swaps it in only if the field
            // still holds what was read. If another thread subscribed in between, CompareExchange
            // returns that newer value and the loop retries with it. Example: threads A and B both
            // read null; A's swap succeeds, B's returns A's handler, so B combines onto it and
            // neither subscriber is lost.
            EventHandler eventHandler = eventHandlers;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref eventHandlers, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
        remove
        {
            // Uses the same retry loop for removal; Delegate.Remove returns its input unchanged
            // when the handler is absent, so removing an unknown handler still ends after one
            // successful swap.
            EventHandler eventHandler = eventHandlers;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                eventHandler = Interlocked.CompareExchange(ref eventHandlers, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }
    }

    private bool isFirstRun = true;

    /// <summary>
    /// Volatile, so IsStarted and SetStarted see the latest value across threads without taking a
    /// lock.
    /// </summary>
    private volatile bool isStarted;

    public bool IsStarted()
    {
        return isStarted;
    }

    public void SetStarted(bool started)
    {
        isStarted = started;
    }

    private readonly Guid serverId = ArchiveManager.OwnChannelsVolumeId;

    public Guid GetSessionId()
    {
        object heldLock = stateLock;
        bool lockTaken = false;
        try
        {
            // The return sits inside the try, so instanceId is read between fj and fk, and fk runs
            // only when lockTaken ended up true.
            fj(heldLock, ref lockTaken);
            return instanceId;
        }
        finally
        {
            if (lockTaken)
            {
                fk(heldLock);
            }
        }
    }

    private volatile int currentState = -1;

    public int GetSessionCount()
    {
        return port;
    }

    private readonly object hostLock = new object();

    private List<Gardalor.Config.SecChannel> _myReplicationChannelsDefs = new List<Gardalor.Config.SecChannel>();

    private List<Gardalor.Config.SecChannel> _myChannelsDefs = new List<Gardalor.Config.SecChannel>();

    private List<Gardalor.Config.SecChannel> _myChannelsDefsOld = new List<Gardalor.Config.SecChannel>();

    private List<Gardalor.Config.SecChannel> _myReplicationChannelsDefsOld = new List<Gardalor.Config.SecChannel>();

    /// <summary>
    /// Only the read of the reference is guarded by smartInfoLock. The caller receives the stored
    /// list itself, not a copy, so any later use of its contents happens outside the lock.
    /// </summary>
    public List<DriveHardwareSmartInfo> GetDriveSmartInfos()
    {
        object heldLock = smartInfoLock;
        bool lockTaken = false;
        try
        {
            fj(heldLock, ref lockTaken);
            return driveSmartInfos;
        }
        finally
        {
            if (lockTaken)
            {
                fk(heldLock);
            }
        }
    }

    /// <summary>
    /// Swaps in the caller's list without copying it, so caller and host share that list afterward.
    /// </summary>
    public void SetDriveSmartInfos(List<DriveHardwareSmartInfo> infos)
    {
        object heldLock = smartInfoLock;
        bool lockTaken = false;
        try
        {
            fj(heldLock, ref lockTaken);
            driveSmartInfos = infos;
        }
        finally
        {
            if (lockTaken)
            {
                fk(heldLock);
            }
        }
    }

    /// <summary>
    /// Forwards to licenseManager under stateLock, the same lock GetSessionId uses, so these
    /// accessors serialize with each other; licenseManager must be assigned before either is used.
    /// </summary>
    public LicParams LicenseParameters
    {
        get
        {
            object obj = stateLock;
            bool lockTaken = false;
            try
            {
                fj(obj, ref lockTaken);
                return licenseManager.LicenseParameters;
            }
            finally
            {
                if (lockTaken)
                {
                    fk(obj);
                }
            }
        }
        set
        {
            object obj = stateLock;
            bool lockTaken = false;
            try
            {
                fj(obj, ref lockTaken);
                licenseManager.LicenseParameters = value;
            }
            finally
            {
                if (lockTaken)
                {
                    fk(obj);
                }
            }
        }
    }

    /// <summary>
    /// Unlike LicenseParameters, this auto-property takes no lock.
    /// </summary>
    public LicParams UsedLicenses { get; set; }

    private Gardalor.Archiving.ArchiveReplicationConfig replicationConfig = new Gardalor.Archiving.ArchiveReplicationConfig();

    public bool IsManualReplicationEnabled()
    {
        object heldLock = replicationLock;
        bool lockTaken = false;
        try
        {
            fj(heldLock, ref lockTaken);
            // A null config is reported as disabled.
            return replicationConfig != null
                   && replicationConfig.IsEnableManualReplication;
        }
        finally
        {
            if (lockTaken)
            {
                fk(heldLock);
            }
        }
    }

    public void SetManualReplicationEnabled(bool enabled)
    {
        object heldLock = replicationLock;
        bool lockTaken = false;
        try
        {
            fj(heldLock, ref lockTaken);
            // Writes only when the flag changes or no config exists. Example: stored flag true and
            // a call with true serializes nothing; a call with false builds a new config for the
            // current archive id with the flag false.
            if (replicationConfig == null || replicationConfig.IsEnableManualReplication != enabled)
            {
                try
                {
                    var archiveReplicationConfig = new Gardalor.Archiving.ArchiveReplicationConfig();
                    // If archiveContext or its CurrentArchive is null, the exception is caught
                    // below and logged, and replicationConfig keeps its old value because the
                    // assignment has not run yet.
                    archiveReplicationConfig.ArchiveId = archiveContext.CurrentArchive.ArchiveId;
                    archiveReplicationConfig.IsEnableManualReplication = enabled;
                    // The field is replaced before Serialize, so if serialization throws, the
                    // in-memory flag already holds the new value while the error is only logged; a
                    // repeat call with the same value then skips writing.
                    replicationConfig = archiveReplicationConfig;
                    replicationConfig.Serialize(AppPaths.GetConfigFolder4());
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex, "");
                }
            }
        }
        finally
        {
            if (lockTaken)
            {
                fk(heldLock);
            }
        }
    }

    public bool HasRemoteConfig
    {
        get
        {
            if (ServerSettings != null && fp(ServerSettings).HasValue)
            {
                // The flag alone is not enough: both values read from ServerSettings must also
                // be non-empty.
                return fp(ServerSettings).Value
                       && !string.IsNullOrEmpty(fq(ServerSettings))
                       && !string.IsNullOrEmpty(fs(ServerSettings));
            }
            // Reached when there is no settings object or the nullable flag has no value.
            return false;
        }
    }

    public bool HasEnabledChannels
    {
        get
        {
            object heldLock = licenseLock;
            bool lockTaken = false;
            bool result;
            try
            {
                fj(heldLock, ref lockTaken);
                // Comparing with true makes a null result from ft count as false, and Any over an
                // empty definitions list is false, so all three conditions must hold. The result
                // is kept in a local so that it is returned only after fk has run in the finally
                // block.
                result = ServerSettings != null
                         && ft(ServerSettings) == true
                         && _myChannelsDefs.Any(x => ChannelFilter.IsMulticastEnabled(x));
            }
            finally
            {
                if (lockTaken)
                {
                    fk(heldLock);
                }
            }
            return result;
        }
    }

    public IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel
    {
        get
        {
            return _serverRealTimeSystemEventsChannel;
        }
    }

    /// <summary>
    /// Shown lock usage: stateLock guards instanceId and LicenseParameters, licenseLock guards
    /// HasEnabledChannels, replicationLock guards replicationConfig, and smartInfoLock guards
    /// driveSmartInfos. Other code touching these members should take the same lock.
    /// </summary>
    private readonly object stateLock = new object();

    private readonly object licenseLock = new object();

    private readonly object channelLock = new object();

    private readonly object archiveLock = new object();

    private readonly object replicationLock = new object();

    private readonly object driveLock = new object();

    private readonly object smartInfoLock = new object();

    private readonly object ioLock = new object();

    private readonly List<Gardalor.Config.SecChannel> _myDisabledChannelsDefs = new List<Gardalor.Config.SecChannel>();

    private readonly List<Gardalor.Config.SecChannel> _changeChannels = new List<Gardalor.Config.SecChannel>();

    private readonly List<Gardalor.Config.SecChannel> _changeReplicationChannels = new List<Gardalor.Config.SecChannel>();

    private readonly PendingChanges pendingChannelChanges = new PendingChanges();

    private readonly IMcLogger ownLogger = ErrorLog.GetLogger(Module.y<string>(845637948u));

    private readonly IMcLogger logger2 = ErrorLog.GetLogger(Module.z<string>(793443226u));

    private readonly BackupSaver channelChanges = new BackupSaver();

    private volatile bool isStopping;

    private volatile bool isConnected;

    private volatile bool isReplicating;

    private volatile bool isRestarting;

    private volatile bool isDisposed;

    private string statusText;

    private bool isMaintenance;

    private int errorCount;

    private bool isLicenseValid;

    private DateTime lastSyncTime;

    private Guid instanceId;

    private bool isLoaded;

    /// <summary>
    /// Equals the literal 1000 the static constructor uses for the noiseX and noiseY sizes and for
    /// its loop bound. That code does not reference this constant, so changing it alone resizes
    /// nothing.
    /// </summary>
    private const int noiseTableSize = 1000;

    private int[] channelIds;

    private int[] randomOffsetsB;

    private bool isArchiveEnabled;

    private bool isAutoStart;

    private Guardant.Handle guardantHandle;

    private CommonConfig _oldCommonConfig;

    private volatile bool isConfigChanged;

    private List<DriveHardwareSmartInfo> driveSmartInfos;

    private ArchiveStore archiveStore;

    private IMcLogger logger;

    private ServerSettings _serverSettings;

    private ServerRealTimeSystemEventsChannel _serverRealTimeSystemEventsChannel;

    private ArchiveManager archiveContext;

    private ServerProblems serverProblems;

    private readonly LockObject lockObject;

    private LockObject readLock;

    private LockObject writeLock;

    private AuthorizedSession configWatcher;

    private ChannelManager channelManager;

    private ChannelStore realTimeChannels;

    private Thread workerThread;

    private FrameSource frameSource;

    private Hasp hasp;

    private ILifecycleHost lifecycleHost;

    private EventBridge eventBridge;

    private RtspServerHost smartInfoCollector;

    private ServerStatusMonitor healthMonitor;

    private StreamStatisticsUpdater _streamStatisticsUpdater;

    private CommandLineArgs commandLineArgs;

    private IArchiveLogger errorReporter;

    private ArchiveSender channelSubscription;

    private LocalServerInfoProvider storageNotifier;

    private LicenseChecker licenseChecker;

    private ArchiveInfoService problemReporter;

    private ArchiveService archiveService;

    private ChannelSubscriber channelDataSource;

    private TimeSyncService timeSyncService;

    private SecurityManager securityManager;

    private ChannelAnalysersController diskMonitor;

    private ICommonConfigController _commonConfigController;

    private IAuthorizator _authorizator;

    private IChannelsConfigReader _channelsConfigReader;

    private ArchiveInfoToStorageSender _archiveInfoToStorageSender;

    private ConfigSynchronizer configSynchronizer;

    private ConfigControllerKey licenseManager;

    private ServerEventsSink serverEventsSink;

    private ConfigValue availabilityState;

    private FrameDecodingService powerMonitor;

    private ArchiveWriter archiveWriter;

    private volatile bool isApplyingConfig;

    private ServerStatesManager serverStateHolder;

    private RealTimeChannelsManager rtChannelController;

    private AlertDispatcher alertDispatcher;

    private ChannelRegistry channelRegistry;

    private SingleInstanceGuard configMonitor;

    private readonly Gardalor.DebugServerParams debugParams;

    private static readonly Gardalor.IMcLogger staticLogger;

    private static ServerHost instance;

    private MulticastListenerHost driverStatus;

    private volatile bool isClosing;

    private int port;

    private ISingleServerConfigReader _singleServerConfigReader;

    private _OTajlKjcOgWs5MuMerwF4vCODaC credentialStore;

    private ServerConfigStorage eventLogger;

    private string licenseKey;

    private readonly IncorrectConfigProblem incorrectConfigProblem;

    private int retryCount;

    private const double jitterRatio = 0.3;

    private const int healthCheckSeconds = 5;

    private const double backoffRatio = 0.3;

    private static IMcLogger staticSupportLogger;

    private LockObject syncLock;

    private const int bufferSize = 1000;

    private static int[] noiseX;

    private static int[] noiseY;

    private static bool isRunning;

    private static DateTime lastCheckTime;

    private static byte[] cachedBuffer;

    private static LockObject staticLock;

    private static LockObject secondaryLock;

    private byte[] keyBytes;

    /// <summary>
    /// Calls the helper first, then sets AppInfo.IsServerHostCreated, then assigns debugParams,
    /// which is readonly and so can only be set here or in an initializer.
    /// </summary>
    public ServerHost()
    {
        _1hcgTF2DBBS4uXQ5llgPVyHBR3v();
        AppInfo.IsServerHostCreated = true;
        debugParams = ge(gd());
    }

    /// <summary>
    /// Hands out the same object GetSessionId and LicenseParameters lock on, so outside code can
    /// share their critical section.
    /// </summary>
    public object GetStateLock()
    {
        return stateLock;
    }

    public object GetGuardantHandle()
    {
        return guardantHandle;
    }

    /// <summary>
    /// When fu(hasp, null) is true, the method returns null and leaves the field untouched.
    /// Otherwise the field is overwritten with fv's result and that object is returned, so each
    /// later call passes the previous result to fv.
    /// </summary>
    public object GetHaspKey()
    {
        if (fu(hasp, null))
        {
            return null;
        }

        hasp = fv(hasp);
        return hasp;
    }

    public bool IsReady()
    {
        return isApplyingConfig;
    }

    /// <summary>
    /// Explicit implementation, reachable only through an IChannelHost reference; serverStateHolder
    /// must be assigned before it is called.
    /// </summary>
    ServerStates IChannelHost.GetServerState()
    {
        return serverStateHolder.GetState();
    }

    /// <summary>
    /// The runtime runs this once, before the first instance is created or any static member is
    /// used. The tables are allocated first, then the loggers are obtained and configured, and the
    /// tables are filled last.
    /// </summary>
    static ServerHost()
    {
        noiseX = new int[1000];
        noiseY = new int[1000];
        isRunning = false;
        staticLogger = ErrorLog.GetLogger(Module.z<string>(2052285035u));

        ErrorLog.ConfigureLogger(
            Module.z<string>(2845100887u),
            Module.z<string>(601791252u)
        );

        staticSupportLogger = ErrorLog.GetLogger(Module.v<string>(202274944u));
        var random = ga(fz(DateTime.Now));

        for (var i = 0; i < 1000; i++)
        {
            // Each index gets two gb calls on the same random object, noiseX first and then
            // noiseY, and 5000 is subtracted from each result.
            noiseX[i] = gb(random, 10000) - 5000;
            noiseY[i] = gb(random, 10000) - 5000;
        }
    }
}
