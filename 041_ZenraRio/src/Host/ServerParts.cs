using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.PlatformDependent.Daemon.Exceptions;
using ChannelStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;

// The server host's own parts that its files call and the repository lacks (written from their callers): its platform
// services (ArchiveStore), timers, network session, configuration hub, feeds to the config storage, event sinks and the
// small records of its state.

/// <summary>The server's platform services: its archive folder, processes, drives, timers, ports and its Windows service.</summary>
public class ArchiveStore : IService
{
    private readonly StreamChannelsHolder _timers = new StreamChannelsHolder();
    private readonly PerformanceMonitor _performanceMonitor = new PerformanceMonitor();

    /// <summary>The archive folder (Archive beside the program).</summary>
    public string ArchivePath => Path.Combine(AppPaths.GetAppDirectory(), "Archive");

    public ProcessLister GetProcessLister() => new ProcessLister();

    public HardwareSmartService GetHardwareSmartService() => new HardwareSmartService();

    public ServerConfigBinding GetConfigBinding() => new ServerConfigBinding();

    public PerformanceMonitor GetPerformanceMonitor() => _performanceMonitor;

    /// <summary>The check of the server's ports against the machine's range of dynamic ports.</summary>
    public Gardalor.ClientServer.TcpRangesService GetAuthorizatorHolder() => new Gardalor.ClientServer.TcpRangesService();

    public StreamChannelsHolder GetStreamChannelsHolder() => _timers;

    public HardwareInfoSource GetHardwareInfoSource() => new HardwareInfoSource();

    public ServiceDescriptor GetServiceDescriptor() => new ServiceDescriptor("CallevelGorizontDaemon");

    public GorizontAdapter GetGorizontAdapter() => new GorizontAdapter();

    public ResourceOwner GetResourceOwner() => new ResourceOwner(_timers);

    public ArchiveDriveContext GetDriveContext() => new ArchiveDriveContext(ArchivePath);
}

/// <summary>The server's process service: lists the processes of a name, starts a program.</summary>
public class ProcessLister
{
    public Process[] GetProcesses(ProcessNameFilter filter) => Process.GetProcessesByName(filter.Name);

    public Process Start(ProcessStartInfo startInfo) => Process.Start(startInfo);
}

public class ProcessNameFilter
{
    public ProcessNameFilter(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
}

/// <summary>The S.M.A.R.T. state of the machine's drives; only what the drive's own information tells is known here.</summary>
public class HardwareSmartService
{
    public DriveHardwareSmartInfo GetHarddrivesInfoByDriveLetter(string driveLetter)
    {
        var drive = DriveInfo.GetDrives().FirstOrDefault(d => string.Equals(d.Name, driveLetter, StringComparison.OrdinalIgnoreCase));
        if (drive == null || !drive.IsReady)
            return null;
        return new DriveHardwareSmartInfo { DriveLetter = drive.Name, TotalBytes = drive.TotalSize, FreeBytes = drive.AvailableFreeSpace };
    }
}

[Serializable]
public class DriveHardwareSmartInfo
{
    public string DriveLetter { get; set; }

    public long TotalBytes { get; set; }

    public long FreeBytes { get; set; }
}

/// <summary>The session's binding to the server's frame source (the dispatcher on which the server's timers run).</summary>
public class ServerConfigBinding
{
    private readonly FrameSource _frameSource = new FrameSource();

    public FrameSource GetFrameSource() => _frameSource;
}

/// <summary>The dispatcher of the server's timers: they fire while it runs.</summary>
public class FrameSource
{
    public bool IsRunning { get; private set; }

    public void Start() => IsRunning = true;

    public void Stop() => IsRunning = false;
}

/// <summary>A timer of the server (its handle: Start, Stop).</summary>
public class LockObject
{
    private readonly TimeSpan _interval;
    private readonly EventHandler _handler;
    private readonly FrameSource _dispatcher;
    private Timer _timer;

    public LockObject(TimeSpan interval, EventHandler handler, FrameSource dispatcher)
    {
        _interval = interval;
        _handler = handler;
        _dispatcher = dispatcher;
    }

    public void Start()
    {
        lock (this)
        {
            if (_timer == null)
                _timer = new Timer(_ => Tick(), null, _interval, _interval);
        }
    }

    public void Stop()
    {
        lock (this)
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    private void Tick()
    {
        if (_dispatcher != null && !_dispatcher.IsRunning)
            return;
        try
        {
            _handler(this, EventArgs.Empty);
        }
        catch (Exception e)
        {
            ErrorLog.LogException(e, "Server timer");
        }
    }
}

/// <summary>Makes the server's timers on a dispatcher: AddTimer leaves the timer to be started, StartTimer starts it.</summary>
public class StreamChannelsHolder
{
    private readonly List<LockObject> _timers = new List<LockObject>();

    public LockObject AddTimer(TimeSpan interval, System.Windows.Threading.DispatcherPriority priority, EventHandler handler, object dispatcher)
    {
        var timer = new LockObject(interval, handler, dispatcher as FrameSource);
        lock (_timers)
            _timers.Add(timer);
        return timer;
    }

    public LockObject StartTimer(TimeSpan interval, System.Windows.Threading.DispatcherPriority priority, EventHandler handler, object dispatcher)
    {
        var timer = AddTimer(interval, priority, handler, dispatcher);
        timer.Start();
        return timer;
    }

    public void StopAll()
    {
        lock (_timers)
        {
            foreach (var timer in _timers)
                timer.Stop();
            _timers.Clear();
        }
    }
}

/// <summary>What a restart lets go of: the previous start's timers.</summary>
public class ResourceOwner
{
    private readonly StreamChannelsHolder _timers;

    public ResourceOwner(StreamChannelsHolder timers)
    {
        _timers = timers;
    }

    public void ReleaseResources() => _timers.StopAll();
}

/// <summary>The multicast ports that the server's adapter announces.</summary>
public class GorizontAdapter
{
    public void RegisterPort(int port, string name) => global::Logger.LogInfo("Multicast port " + name + ": " + port);
}

/// <summary>The server's process load as the config storage is told about it.</summary>
public class PerformanceMonitor
{
    public PerformanceSource GetSource() => new PerformanceSource(Process.GetCurrentProcess());
}

public class PerformanceSource
{
    public PerformanceSource(Process process)
    {
        WorkingSet = process.WorkingSet64;
        Threads = process.Threads.Count;
    }

    public long WorkingSet { get; private set; }

    public int Threads { get; private set; }
}

public class PerformanceServerInfo
{
    public long WorkingSet { get; set; }

    public int Threads { get; set; }
}

internal static class PerformanceInfoMapper
{
    public static PerformanceServerInfo Map(PerformanceSource source) => new PerformanceServerInfo { WorkingSet = source.WorkingSet, Threads = source.Threads };
}

/// <summary>The state of a Windows service of the server (its daemon); DaemonNotFoundException where there is none.</summary>
public class HardwareInfoSource
{
    public ServiceControllerStatus GetServiceStatus(string serviceName)
    {
        try
        {
            using (var controller = new ServiceController(serviceName))
                return controller.Status;
        }
        catch (Exception e)
        {
            throw new DaemonNotFoundException(serviceName, e);
        }
    }
}

public class ServiceDescriptor
{
    private readonly string _name;

    public ServiceDescriptor(string name)
    {
        _name = name;
    }

    public string GetDescription() => _name;
}

public class SystemInfo
{
    public string GetText() => Environment.OSVersion.VersionString;
}

internal static class SystemInfoProvider
{
    public static SystemInfo Create() => new SystemInfo();
}

/// <summary>The server's security: the configuration hub of its port.</summary>
public class SecurityManager : IService
{
    private readonly Dictionary<int, ServerConfigHub> _hubs = new Dictionary<int, ServerConfigHub>();
    private IAuthorizator _authorizator;

    public ServerConfigHub GetConfigHub(int port)
    {
        lock (_hubs)
        {
            ServerConfigHub hub;
            if (!_hubs.TryGetValue(port, out hub))
                _hubs[port] = hub = new ServerConfigHub(port);
            return hub;
        }
    }

    public void Configure(IAuthorizator authorizator) => _authorizator = authorizator;

    /// <summary>A configuration saved for this server: each hub tells its listeners (the server host applies it).</summary>
    public void RaiseSingleServerConfigChanged(SingleServerConfig config)
    {
        ServerConfigHub[] hubs;
        lock (_hubs)
            hubs = _hubs.Values.ToArray();
        foreach (var hub in hubs)
            hub.RaiseSingleServerConfigChanged(config);
    }
}

/// <summary>
/// The server's hub of its single-server configuration: the listeners of the configuration, of the server's availability
/// and of the channels added and removed, the licence parameters that the server runs under.
/// </summary>
public class ServerConfigHub : IReplicationArchiveProvider
{
    private Action<AvailabilityStatus> _availabilityChanged;
    private Action<Guid> _channelAdded;
    private Action<Guid> _channelRemoved;

    public ServerConfigHub(int port)
    {
        Port = port;
    }

    public int Port { get; private set; }

    public LicParams LicenseParameters { get; private set; }

    public event Action<SingleServerConfig> SingleServerConfigChanged;

    public void SubscribeAvailabilityChanged(Action<AvailabilityStatus> handler) => _availabilityChanged += handler;

    public void SubscribeChannelAdded(Action<Guid> handler) => _channelAdded += handler;

    public void SubscribeChannelRemoved(Action<Guid> handler) => _channelRemoved += handler;

    public void RaiseSingleServerConfigChanged(SingleServerConfig config) => SingleServerConfigChanged?.Invoke(config);

    public void RaiseAvailabilityChanged(AvailabilityStatus status) => _availabilityChanged?.Invoke(status);

    public void RaiseChannelAdded(Guid channelId) => _channelAdded?.Invoke(channelId);

    public void RaiseChannelRemoved(Guid channelId) => _channelRemoved?.Invoke(channelId);

    public SessionRequest CreateSessionRequest() => new SessionRequest(Port);

    /// <summary>Licence parameters that the server cannot run under: none at all.</summary>
    public bool IsLicenseParamsIncorrect(LicParams licParams) => licParams == null;

    public void SetLicenseParams(LicParams licParams) => LicenseParameters = licParams;
}

/// <summary>What the server's network session serves: its port.</summary>
public class SessionRequest
{
    public SessionRequest(int port)
    {
        Port = port;
    }

    public int Port { get; private set; }
}

/// <summary>
/// The server's network session: the app host's network server on the server's port, serving the registered request
/// processors (the raw routes and the typed requests) with the server's authorizator.
/// </summary>
public class AuthorizedSession
{
    private readonly int _port;
    private readonly IAuthorizator _authorizator;
    private Gardalor.ClientServer.NetworkServer _server;

    public AuthorizedSession(int port, int httpPort, string password, IAuthorizator authorizator)
    {
        _port = port;
        HttpPort = httpPort;
        _authorizator = authorizator;
    }

    public int HttpPort { get; private set; }

    public SessionRequest Request { get; private set; }

    public void Send(SessionRequest request) => Request = request;

    public bool Start()
    {
        var locator = Gardalor.ClientServer.ServicesProvider.Instance.ServiceLocator;
        _server = new Gardalor.ClientServer.NetworkServer(Request == null ? _port : Request.Port, "ZenraRio", _authorizator)
        {
            RequestHandler = new Gardalor.ClientServer.RequestProcessorBasedHandler(locator.Resolve<Gardalor.ClientServer.IProductRequestProcessorsLocator>()),
            ServicesProvider = Gardalor.ClientServer.ServicesProvider.Instance,
        };
        return _server.Start();
    }

    public void Stop()
    {
        _server?.Dispose();
        _server = null;
    }
}

/// <summary>Channels whose video the server pushes to a cloud server (push server host, port, password).</summary>
public class ChannelStore
{
    private readonly HashSet<Guid> _channels = new HashSet<Guid>();

    public ChannelStore(IChannelsConfigReader channelsConfigReader, string host, string port, string password)
    {
        Host = host;
        Port = port;
    }

    public string Host { get; private set; }

    public string Port { get; private set; }

    public void StartChannel(Guid channelId)
    {
        lock (_channels)
            _channels.Add(channelId);
    }

    public void StopChannel(Guid channelId)
    {
        lock (_channels)
            _channels.Remove(channelId);
    }
}

/// <summary>The multicast channel manager (scenario controller): which stream of each multicast channel it broadcasts.</summary>
public class ChannelManager
{
    private readonly Dictionary<Guid, StreamTypes> _streams = new Dictionary<Guid, StreamTypes>();

    public ChannelManager(ArchiveStore platform, IChannelsConfigReader channelsConfigReader, string name, string interfaceMacAddress, int port)
    {
        Name = name;
        Port = port;
    }

    public string Name { get; private set; }

    public int Port { get; private set; }

    public bool IsRunning { get; private set; }

    public void Start() => IsRunning = true;

    public void Restart() => IsRunning = true;

    public void Stop() => IsRunning = false;

    public void SetStreamType(Guid channelId, StreamTypes streamType)
    {
        lock (_streams)
            _streams[channelId] = streamType;
    }
}

/// <summary>A record of the server's configuration that a subscriber gets.</summary>
public class ConfigRecord
{
}

/// <summary>Subscribes to a record of the server's configuration; the subscription ends on Dispose.</summary>
public class ChannelSubscriber : IService
{
    public ArchiveSender Resolve(ConfigRecord record) => new ArchiveSender(record);
}

public class ArchiveSender : IDisposable
{
    public ArchiveSender(ConfigRecord record)
    {
        Record = record;
    }

    public ConfigRecord Record { get; private set; }

    public void Dispose() => Record = null;
}

namespace ServerLib
{
    /// <summary>The channels of the configuration as a record that the server subscribes to.</summary>
    public class ChannelFeed : ConfigRecord
    {
        public ChannelFeed(IChannelsConfigReader channelsConfigReader)
        {
            ChannelsConfigReader = channelsConfigReader;
        }

        public IChannelsConfigReader ChannelsConfigReader { get; private set; }
    }
}

/// <summary>A feed of the server's state (storage, network, recording, streams, licence, devices) to the config storage.</summary>
public class ChannelFeed2
{
    public ChannelFeed2(string name, Func<string> state)
    {
        Name = name;
        State = state;
    }

    public string Name { get; private set; }

    public Func<string> State { get; private set; }
}

internal static class NotifierFactory
{
    public static ChannelFeed2 CreateStorageNotifier() => new ChannelFeed2("Storage", () => string.Empty);

    public static ChannelFeed2 CreateNetworkNotifier() => new ChannelFeed2("Network", () => string.Empty);

    public static ChannelFeed2 CreateRecordingNotifier() => new ChannelFeed2("Recording", () => string.Empty);

    public static ChannelFeed2 CreateLicenseNotifier() => new ChannelFeed2("License", () => string.Empty);

    public static ChannelFeed2 CreateNotifierForStream(StreamHub streamHub) => new ChannelFeed2("Streams", () => streamHub.Describe());

    public static ChannelFeed2 CreateServerDeviceUnauthorizedIssueNotifier(IChannelsConfigReader channels, IRtChannelsProvider rtChannels) =>
        new ChannelFeed2("DeviceUnauthorized", () => string.Join(",", DevicesIn(rtChannels, StreamState.NoConnection)));

    public static ChannelFeed2 CreateServerDeviceLostConnectionIssueNotifier(IChannelsConfigReader channels, IRtChannelsProvider rtChannels) =>
        new ChannelFeed2("DeviceLostConnection", () => string.Join(",", DevicesIn(rtChannels, StreamState.NoConnection)));

    private static IEnumerable<Guid> DevicesIn(IRtChannelsProvider rtChannels, StreamState state) =>
        rtChannels.GetAllRealTimeCameraChannels().Where(c => c.State.GetStreamState(ChannelStreamTypes.MainVideo) == state).Select(c => c.ChannelId);
}

/// <summary>The server's streams as a hub that feeds describe.</summary>
public interface StreamHub
{
    string Describe();
}

/// <summary>The server's channels as a stream hub.</summary>
public class ChannelsSource : StreamHub
{
    private readonly StreamHub _source;

    public ChannelsSource(StreamHub source)
    {
        _source = source;
    }

    public string Describe() => _source == null ? string.Empty : _source.Describe();
}

/// <summary>The watchdog's view of the server: the server information it checks.</summary>
public interface WatchDogServer
{
    ServerInfo GetEnteredServerInfo();
}

internal static class ServerInfoValidator
{
    public static bool IsError(ServerInfo info) => info == null || info.ServerState == ServerStates.Error || info.ServerState == ServerStates.StartupError;
}

/// <summary>The server's dependencies on its update and on the config storage (its id, availability, archive, reserving).</summary>
public class ServerUpdateDependencies
{
    public ServerUpdateDependencies(ISingleServerConfigReader serverConfigReader, ConfigKey availability, Gardalor.ClientServer.IpDevicePackInfo ipDevicePackInfo,
        ArchiveStore platform, Gardalor.ClientServer.IServerReserving serverReserving)
    {
        ServerConfigReader = serverConfigReader;
        Availability = availability as ConfigValue;
        Platform = platform;
        ServerReserving = serverReserving;
    }

    public ISingleServerConfigReader ServerConfigReader { get; private set; }

    public ConfigValue Availability { get; private set; }

    public ArchiveStore Platform { get; private set; }

    public Gardalor.ClientServer.IServerReserving ServerReserving { get; private set; }

    public LocalServerInfoProvider CreateStorageNotifier() => new LocalServerInfoProvider(this);
}

/// <summary>
/// The server's information as the config storage, the update and the watchdog read it: its id, port, state and
/// archive folder.
/// </summary>
public class LocalServerInfoProvider : WatchDogServer, StreamHub
{
    private readonly ServerUpdateDependencies _dependencies;
    private string _archivePath;

    public LocalServerInfoProvider(ServerUpdateDependencies dependencies)
    {
        _dependencies = dependencies;
    }

    public ServerInfo GetEnteredServerInfo()
    {
        var reader = _dependencies.ServerConfigReader;
        return new ServerInfo
        {
            ServerId = reader.TryGetServerId(),
            ServerPort = reader.GetServerPort(),
            ServerState = ServerContext.GetServerState(),
            ServerInitTime = ServerContext.GetServerInitTime(),
            IsReservedModeActivated = _dependencies.ServerReserving != null && _dependencies.ServerReserving.IsReservedModeActived,
        };
    }

    public void SetArchivePath(string archivePath) => _archivePath = archivePath;

    public string Describe() => "archive " + _archivePath;
}

/// <summary>
/// What the server runs beside itself and tells of each new configuration: its mobile gateway. Made on first use
/// (GetServerEventsSink), started at the end of the server's start, told of each change of the configuration, ended at
/// the server's stop.
/// </summary>
public abstract class ServerEventsSink : IDisposable
{
    /// <summary>The configuration changed: the gateway reads it again.</summary>
    public abstract void RePopulateSenders(CommonConfig config);

    /// <summary>Starts the gateway; false when it cannot be started.</summary>
    public abstract bool HasFeatureEnabled();

    /// <summary>Ends the gateway.</summary>
    public abstract void Dispose();
}

/// <summary>
/// The mobile gateway (053_TalroRel.exe beside the program) as the server runs it: started through the server's
/// process service with the gateway settings that the server runs with and this server's id (-settings, the
/// serialized GatewaySettings in base64, -serverid), sent a GatewayApplyCommonConfigRequest when the configuration
/// changes (it then reads the config storage's backup again), ended with the server.
/// </summary>
public class ArchiveEventsSink : ServerEventsSink
{
    public const string GatewayExeName = "053_TalroRel.exe";

    private readonly object _sync = new object();
    private readonly ProcessLister _processLister;
    private Process _gateway;
    private int _port;

    /// <summary>The server hands its machines' ids (the gateway needs none) and its process service.</summary>
    public ArchiveEventsSink(IEnumerable<Guid> machines, ProcessLister processLister)
    {
        _processLister = processLister;
    }

    public override bool HasFeatureEnabled()
    {
        var settings = ServerContext.ServerSettings?.GatewaySettings;
        var program = Path.Combine(AppPaths.GetAppDirectory(), GatewayExeName);
        lock (_sync)
        {
            if (_gateway != null && !_gateway.HasExited)
                return true;
            if (settings == null || !File.Exists(program))
            {
                ErrorLog.LogWarning("The gateway is not started: " + (settings == null ? "no gateway settings" : "no " + program));
                return false;
            }
            var arguments = "-settings " + Convert.ToBase64String(Gardalor.Util.SerializationHelper.Serialize(settings)) + " -serverid " + ServerContext.GetServerId();
            _gateway = _processLister.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, WorkingDirectory = AppPaths.GetAppDirectory(), RedirectStandardOutput = true });
            // The gateway writes its own log; what it prints is read and dropped.
            _gateway.OutputDataReceived += (sender, e) => { };
            _gateway.BeginOutputReadLine();
            _port = settings.Port;
            return true;
        }
    }

    public override void RePopulateSenders(CommonConfig config)
    {
        int port;
        lock (_sync)
        {
            if (_gateway == null)
                return;
            // Ended (on a first start the storage has no backup until the first save): started again, it reads the new one.
            if (_gateway.HasExited)
            {
                HasFeatureEnabled();
                return;
            }
            port = _port;
        }
        var request = new Gardalor.Config.ConfigProviding.GatewayApplyCommonConfigRequest(Gardalor.ClientServer.ServicesProvider.GetServerConfigUpdateServiceUrl("127.0.0.1", port));
        Task.Run(() =>
        {
            try
            {
                using (var client = new Gardalor.ClientServer.ServerRequestClient(request))
                    client.Exec();
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e, "The gateway did not take the new configuration");
            }
        });
    }

    public override void Dispose()
    {
        lock (_sync)
        {
            if (_gateway == null)
                return;
            try
            {
                if (!_gateway.HasExited)
                {
                    _gateway.Kill();
                    _gateway.WaitForExit(10000);
                }
            }
            catch (InvalidOperationException)
            {
                // It ended by itself in between.
            }
            _gateway.Dispose();
            _gateway = null;
        }
    }
}

/// <summary>The alert senders of the configuration (mail, messenger ...), as the server host starts and refreshes them.</summary>
public class AlertDispatcher : IService
{
    private CommonConfig _config;

    public bool IsRunning { get; private set; }

    public void Start() => IsRunning = true;

    public Task RePopulateSenders(CommonConfig config)
    {
        _config = config;
        return Task.FromResult(0);
    }

    /// <summary>Stops the senders.</summary>
    public Task RunAsync()
    {
        IsRunning = false;
        return Task.FromResult(0);
    }
}

/// <summary>The time synchronization of the server: its archive thinning time tables.</summary>
public class TimeSyncService : IService
{
    public DateTime LastRecalculation { get; private set; }

    public void Recalculate() => LastRecalculation = DateTime.UtcNow;
}

/// <summary>The licence checker of the server's running time; it starts and stops with the server.</summary>
public class LicenseChecker : IService, IDisposable
{
    public bool IsRunning { get; private set; }

    public void Start() => IsRunning = true;

    public void Dispose() => IsRunning = false;
}

/// <summary>The server's archive service (stopped with the server).</summary>
public class ArchiveService : IService
{
    public void Stop()
    {
    }
}

/// <summary>The server's maintenance (backups of its configuration once a day).</summary>
public class MaintenanceService : IService
{
    public bool IsRunning { get; private set; }

    public void Start() => IsRunning = true;
}

/// <summary>The server's monitoring (the cloud monitoring of the configuration).</summary>
public class MonitoringService : IService
{
    public bool IsRunning { get; private set; }

    public void Start() => IsRunning = true;
}

/// <summary>The push subsystem: the channels whose devices push their streams to the server.</summary>
public class PushSubsystem : IService
{
}

/// <summary>Changes of channels that wait for the server's cycle.</summary>
public class PendingChanges
{
    public void SleepForAWhile() => Thread.Sleep(10);
}

/// <summary>A configuration that the server cannot run.</summary>
public class IncorrectConfigProblem
{
    public string Description { get; set; }
}

/// <summary>The server's subsystems that are overloaded.</summary>
public class SubSystemStates
{
    public bool AnalyseOverload { get; set; }

    public bool ArchiveOverload { get; set; }

    public bool ClientServerOverload { get; set; }
}

/// <summary>The server's state as the requests read it (ServerContext.StatusSource).</summary>
internal class ServerStatusSource : Gardalor.ClientServer.IServerStatusSource
{
    private readonly ServerHost _host;

    public ServerStatusSource(ServerHost host)
    {
        _host = host;
    }

    public bool IsReplicationServer => _host.IsReplicationServer;

    public bool IsManualReplicationEnabled => _host.IsManualReplicationEnabled();

    public string ArchiveProblemsDescription => string.Empty;

    public string StateDescription => ServerContext.GetServerState().ToString();

    public string IncorrectConfigProblem => _host.ConfigProblem == null ? string.Empty : _host.ConfigProblem.Description;

    public Gardalor.ClientServer.ServerProblems ServerProblem => _host.ServerProblems;

    public Gardalor.ClientServer.ServerSubSystemStates SubSystemStates
    {
        get
        {
            var states = _host.CurrentSubSystemStates;
            return new Gardalor.ClientServer.ServerSubSystemStates { ArchiveOverload = states.ArchiveOverload };
        }
    }

    public List<Gardalor.ClientServer.HardDriveSmartInfo> HardDrivesSmart => null;
}

/// <summary>The server's problems as they are reported (the last one is the server's problem).</summary>
internal static class ServerProblemReporter
{
    private static Gardalor.ClientServer.ServerProblems _last;

    public static Gardalor.ClientServer.ServerProblems Last => _last;

    public static void Report(Gardalor.ClientServer.ServerProblems problem)
    {
        _last = problem;
        global::Logger.LogError("Server problem: " + problem);
    }

    public static Gardalor.ClientServer.ServerProblems GetDefault() => Gardalor.ClientServer.ServerProblems.None;
}

/// <summary>A count per second over a window (the archive's frame statistics).</summary>
public class FlowPerSecondStatistics
{
    private readonly int _windowMs;
    private readonly int _maxSamples;
    private readonly Queue<Tuple<int, int>> _samples = new Queue<Tuple<int, int>>();

    public FlowPerSecondStatistics(int windowMs, int maxSamples)
    {
        _windowMs = windowMs;
        _maxSamples = maxSamples;
    }

    public void AddValueToFlow(int value)
    {
        int now = Environment.TickCount;
        lock (_samples)
        {
            _samples.Enqueue(Tuple.Create(now, value));
            while (_samples.Count > _maxSamples || (_samples.Count > 0 && now - _samples.Peek().Item1 > _windowMs))
                _samples.Dequeue();
        }
    }

    /// <summary>The values of the window per second; null before a value came.</summary>
    public double? FlowPerSecond
    {
        get
        {
            lock (_samples)
                return _samples.Count == 0 ? (double?)null : _samples.Sum(s => s.Item2) * 1000.0 / _windowMs;
        }
    }
}

/// <summary>The archive's write speeds in MB, with their minimum, mean and maximum for the log.</summary>
public class FrameRateCounter
{
    private readonly List<double> _values = new List<double>();

    public void AddValue(double value)
    {
        lock (_values)
            _values.Add(value);
    }

    public string DebugStatistics()
    {
        lock (_values)
            return _values.Count == 0 ? "none" : string.Format("min {0:0.0}, mean {1:0.0}, max {2:0.0}", _values.Min(), _values.Average(), _values.Max());
    }
}

/// <summary>The archive's counts of duplicated frames for the statistics log.</summary>
internal static class ServerMetrics
{
    public static int DuplicatedShrinkedCount;

    public static int DuplicatedCount;

    public static int ConcurrentShrinkedCount;

    public static int ConcurrentDuplicatedCount;
}

/// <summary>The licence manager of the server's clients, released after the start.</summary>
public class LicenseManager
{
    public static class Holder
    {
        private static readonly LicenseManager Instance = new LicenseManager();

        public static LicenseManager GetInstance() => Instance;
    }

    public bool IsReleased { get; set; }
}

internal static class LicenseReleaser
{
    public static void Release(LicenseManager manager) => manager.IsReleased = true;
}

/// <summary>Where the program ends on its own demand.</summary>
internal static class ExitService
{
    public static void Exit(int code) => Environment.Exit(code);
}

/// <summary>The process's main folders.</summary>
internal static class MainFolders
{
    public static string ProgramDataPath => AppPaths.GetConfigFolder();
}

/// <summary>Ports for the multicast listeners: a free one is taken.</summary>
internal static class PortValidator
{
    public static bool TryGetFreePort(ref int port)
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return true;
    }
}

internal static class LoggerProvider
{
    public static IMcLogger GetLogger() => global::Logger.CreateLogger("Network");
}

/// <summary>The logger calls of the server's files (Trace, Info, Error) on the program's loggers.</summary>
internal static class McLoggerExtensions
{
    public static void Trace(this IMcLogger logger, string message) => logger.LogDebug(message);

    public static void Info(this IMcLogger logger, string message) => logger.LogInfo(message);

    public static void Error(this IMcLogger logger, string message) => logger.LogError(message);

    public static void Error(this IMcLogger logger, Exception e, string message) => logger.LogException(e, message);

    public static void LogError(this IMcLogger logger, Exception e, string message) => logger.LogException(e, message);
}

namespace Gardalor.PlatformDependent.Daemon.Exceptions
{
    /// <summary>The server's daemon (Windows service) is not installed here.</summary>
    public class DaemonNotFoundException : Exception
    {
        public DaemonNotFoundException(string serviceName, Exception inner)
            : base("Service not found: " + serviceName, inner)
        {
        }
    }
}

/// <summary>The channels' switches that the server host filters by, and the order of the machine's drives.</summary>
internal static class ChannelFilter
{
    public static bool IsMulticastEnabled(SecChannel channel) => channel.MulticastEnabled;

    public static bool IsPushToCloud(SecChannel channel) => channel.PushToCloud;

    /// <summary>The drives are taken longest name first, so that the most specific root that holds the system drive wins.</summary>
    public static int GetDriveNameValue(DriveInfo drive) => drive.Name.Length;
}

/// <summary>The dispatcher of the server's storage timers (none: they run on the timer's own thread).</summary>
internal static class DispatcherContext
{
    public static FrameSource storageHandle;
}

/// <summary>The licence data that the info channel hands the clients: the licence's end and its restrictions.</summary>
internal static class InfoChannelRequestProcessor
{
    public static DateTime K2CLdt;

    public static byte[] K2CScb;
}

/// <summary>The channels' analysers of the server, their analysts restarted together.</summary>
internal static class ChannelRegistry2
{
    public static void RestartAnalysers()
    {
        foreach (var analyser in ChannelAnalyser2.All)
            analyser.RestartAnalysts(analyser.AnalystIds);
    }
}

namespace Gardalor.NetStandardHacks
{
    internal static class TimeOperations
    {
        /// <summary>Whether the interval has passed since the tick count (Environment.TickCount wraps).</summary>
        public static bool IsTickInterval(int startTick, double milliseconds) => unchecked(Environment.TickCount - startTick) >= milliseconds;
    }
}
