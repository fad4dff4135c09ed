using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Server;
using Gardalor.ServerUpdate;

// The modules that CoreServicesModule adds and the services that it maps its keys onto (missing from the repository,
// written from the server host's and the channels' calls): the server's configuration, state, reserving, plug-in host,
// decoding and archive services.

/// <summary>
/// The server's base: its configuration store (its single-server configuration, id and settings in Config beside the
/// program) and the client-server library's request processors that it serves (status, data, api, live and archive ...).
/// </summary>
public class BaseSettings : ProductSubmodule
{
    public override void RegisterRequestProcessors(IRequestProcessorRegistrator requestProcessorRegistrator, IEnvironment environment)
    {
        requestProcessorRegistrator.AddRequestProcessorsFromAssembly(typeof(RequestProcessorDispatcher).Assembly);
        requestProcessorRegistrator.RegisterProcessor<AdditionalPluginInfoRequestProcessor>();
        requestProcessorRegistrator.RegisterProcessor<ReplicationInfoRequestProcessor>();
    }

    public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
    {
        serviceRegistrator.RegisterType<ISingleServerConfigReader, ServerConfigStorage>();
        serviceRegistrator.RegisterType<IServerSettingsCache, ServerConfigStorage>();
    }
}

public class LoggingSettings : ProductSubmodule
{
}

public class CacheSettings : ProductSubmodule
{
}

/// <summary>Access to video: frame decoding, the archive frames receivers, the request validator.</summary>
public class ConnectionSettings : ProductSubmodule
{
    public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
    {
        moduleRegistrator.AddModule<VideoAccessModule>();
    }
}

/// <summary>The server's state as the request processors check it, and the features its licence leaves off.</summary>
public class SecuritySettings : ProductSubmodule
{
    public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
    {
        serviceRegistrator.RegisterType<IServerStatesManager, ServerReservingValue>();
        serviceRegistrator.RegisterType<IStatusProbe, ConfigValue>();
        serviceRegistrator.RegisterType<IDisabledFeaturesInfo, DisabledFeaturesInfo>();
    }
}

public class TimeoutSettings : ProductSubmodule
{
}

/// <summary>The system of several servers: which server serves a channel.</summary>
public class NetworkSettings : ProductSubmodule
{
    public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
    {
        moduleRegistrator.AddModule<EnterpriseModule>();
    }
}

/// <summary>Frames: the decoders and the archive of events that the analysts' events go to.</summary>
public class FrameSettings : ProductSubmodule
{
    public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
    {
        serviceRegistrator.RegisterType<IDecoderService, DecoderService>();
        serviceRegistrator.RegisterType<Gardalor.Archiving.IArchiveEventsReader, ServerEventArchive>();
    }
}

/// <summary>The server's providers: its plug-in host, channel analysers, video servers, reserving and plug-ins' data.</summary>
public class ProviderSettings : ProductSubmodule
{
    public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
    {
        serviceRegistrator.RegisterInstance<IPluginHost>(PluginHost.GetInstance());
        serviceRegistrator.RegisterType<IChannelAnalyserProvider, ChannelAnalyserManager>();
        serviceRegistrator.RegisterType<Gardalor.Monitoring.IVideoServerProvider, Gardalor.Monitoring.VideoServerProvider>();
        serviceRegistrator.RegisterType<ILifecycleHost, LifecycleHost>();
        serviceRegistrator.RegisterType<Gardalor.Frozen.ConfigStorage.IPluginConfigDataService, PluginConfigDataService>();
    }
}

/// <summary>The server's settings and configuration as the config storage saves them (a saved configuration reaches the running server).</summary>
public class ServerSettings2 : ProductSubmodule
{
    public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
    {
        serviceRegistrator.RegisterType<IServerConfigWriter, ServerConfigWriter>();
    }
}

/// <summary>The archive services: the state of the system's archives.</summary>
public class StorageSettings : ProductSubmodule
{
    public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
    {
        moduleRegistrator.AddModule<StorageModule>();
    }
}

/// <summary>
/// The server's live configuration: the single-server configuration of the config store, with the events of its
/// change. A new configuration is saved to the store and replaces the running one.
/// </summary>
public class CommonConfig2 : ICommonConfigController, ICommonConfigReader, IService
{
    private readonly object _sync = new object();
    private readonly ServerConfigStorage _storage;
    private readonly List<Action> _afterApplied = new List<Action>();
    private CommonConfig _config;

    public CommonConfig2(ServerConfigStorage storage)
    {
        _storage = storage;
    }

    public event Action CommonConfigChanged;

    public event Action CommonConfigReplaced;

    public event Action<CommonConfigChangingEventArgs> CommonConfigChanging;

    public CommonConfig CommonConfig
    {
        get { lock (_sync) return _config; }
    }

    public bool ConfigExists => CommonConfig != null;

    public CommonConfig GetCommonConfig() => CommonConfig;

    public CommonConfig GetSettings() => CommonConfig;

    public void Initialize()
    {
    }

    public void LoadConfig()
    {
        var stored = _storage.TryGetSingleServerConfig();
        lock (_sync)
            _config = stored?.Config;
    }

    public void SetCommonConfig(CommonConfig config)
    {
        _storage.SaveSingleServerConfig(new SingleServerConfig(config));
        Apply(config);
    }

    /// <summary>The store's configuration is read again; when it is another revision, it replaces the running one.</summary>
    public void OnConfigChanged()
    {
        var stored = _storage.TryGetSingleServerConfig();
        var current = CommonConfig;
        if (stored == null || stored.Config == null || (current != null && current.RevId == stored.Config.RevId))
            return;
        Apply(stored.Config);
    }

    private void Apply(CommonConfig config)
    {
        CommonConfigChanging?.Invoke(new CommonConfigChangingEventArgs(new SingleServerConfig(config)));
        lock (_sync)
            _config = config;
        CommonConfigChanged?.Invoke();
        List<Action> actions;
        lock (_sync)
        {
            actions = _afterApplied.ToList();
            _afterApplied.Clear();
        }
        foreach (var action in actions)
            action();
    }

    /// <summary>The running configuration is replaced as a whole (the server restarts with it).</summary>
    public void ReplaceConfig(CommonConfig config)
    {
        SetCommonConfig(config);
        CommonConfigReplaced?.Invoke();
    }

    public void SynchronizedBlock(Action action)
    {
        lock (_sync)
            action();
    }

    public void ExecuteAfterConfigApplied(Action action)
    {
        lock (_sync)
            _afterApplied.Add(action);
    }
}

/// <summary>The server's state with the saved state of its channels (ServerStates.cfg in the config folder).</summary>
public class ServerReservingValue : ServerStatesManager, IService
{
    private readonly object _sync = new object();
    private readonly ReaderWriterLockSlim _regionLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    private ServerStates _state = ServerStates.None;
    private ServerStateSaveable _saveable = new ServerStateSaveable();

    public int SessionLimit { get; private set; }

    private static string StateFile => System.IO.Path.Combine(AppPaths.GetConfigFolder(), "ServerStates.cfg");

    public ServerStates GetState()
    {
        lock (_sync)
            return _state;
    }

    public void SetAndSaveState(ServerStates state)
    {
        lock (_sync)
            _state = state;
    }

    public void Unblock()
    {
        lock (_sync)
        {
            if (_state == ServerStates.Blocked)
                _state = ServerStates.Started;
        }
    }

    public void Reset()
    {
        lock (_sync)
            _state = ServerStates.None;
    }

    public void SetSessionLimit(int value) => SessionLimit = value;

    public void LoadConfig()
    {
        var saved = System.IO.File.Exists(StateFile) ? Gardalor.Util.SerializationHelper.TryDeserialize(System.IO.File.ReadAllBytes(StateFile)) as ServerStateSaveable : null;
        lock (_sync)
            _saveable = saved ?? new ServerStateSaveable();
    }

    public string GetConfigFile() => StateFile;

    public ServerStateSaveable GetServerInstanceForStateSaving()
    {
        lock (_sync)
            return _saveable;
    }

    public void RequestSyncRegion(ServerStateAccess access, Action action)
    {
        if (access == ServerStateAccess.Write)
            _regionLock.EnterWriteLock();
        else
            _regionLock.EnterReadLock();
        try
        {
            action();
        }
        finally
        {
            if (access == ServerStateAccess.Write)
            {
                _regionLock.ExitWriteLock();
                SaveState();
            }
            else
                _regionLock.ExitReadLock();
        }
    }

    public void SaveState()
    {
        try
        {
            System.IO.Directory.CreateDirectory(AppPaths.GetConfigFolder());
            System.IO.File.WriteAllBytes(StateFile, Gardalor.Util.SerializationHelper.Serialize(GetServerInstanceForStateSaving()));
        }
        catch (Exception e)
        {
            ErrorLog.LogException(e, "Saving the server's state");
        }
    }
}

public enum ServerStateAccess
{
    Read,
    Write
}

/// <summary>The saved state of the server's channels (the PTZ tour each one runs).</summary>
[Serializable]
public class ServerStateSaveable
{
    public List<Tuple<Guid, ChannelAnalyserState>> ChannelsStates { get; } = new List<Tuple<Guid, ChannelAnalyserState>>();

    public ChannelAnalyserState GetChannelAnalyserState(Guid channelId)
    {
        lock (ChannelsStates)
        {
            var state = ChannelsStates.FirstOrDefault(t => t.Item1 == channelId);
            if (state != null)
                return state.Item2;
            var created = new ChannelAnalyserState();
            ChannelsStates.Add(Tuple.Create(channelId, created));
            return created;
        }
    }
}

[Serializable]
public class ChannelAnalyserState
{
    public Guid ActiveTourId { get; set; }

    public int LastTourPosition { get; set; }
}

/// <summary>The server's availability (the config storage's view of it) and its status probe.</summary>
public class ConfigValue : ConfigKey, IStatusProbe
{
    private volatile bool _value = true;

    public bool Value
    {
        get { return _value; }
        set { _value = value; }
    }

    public bool IsAvailable => _value;
}

/// <summary>Holds the licence parameters that the server runs under (none until a licence is validated).</summary>
public class ConfigControllerValue : ConfigControllerKey, IService
{
    /// <summary>Kept in the server's context, where the request processors read it (IDisabledFeaturesInfo, the server's info).</summary>
    public LicParams LicenseParameters
    {
        get { return ServerContext.LicenseParameters; }
        set { ServerContext.LicenseParameters = value; }
    }
}

/// <summary>The update service's key (the update packets that clients push).</summary>
public class UpdateValue : UpdateKey, IService
{
}

/// <summary>
/// The synchronizer of the server's state with the config storage: the feeds of the server's state (storage,
/// network, licence, streams ...) that it sends while it runs.
/// </summary>
public class ConfigSynchronizer : RouteKey, IChannelFeedCollection, IService
{
    private readonly List<ChannelFeed2> _feeds = new List<ChannelFeed2>();

    public bool IsRunning { get; private set; }

    public IReadOnlyList<ChannelFeed2> Feeds
    {
        get { lock (_feeds) return _feeds.ToList(); }
    }

    public void AddFeed<T>(T feed) where T : ChannelFeed2
    {
        lock (_feeds)
            _feeds.Add(feed);
    }

    public void Start() => IsRunning = true;

    public void Dispose()
    {
        IsRunning = false;
        lock (_feeds)
            _feeds.Clear();
    }
}

/// <summary>
/// The reserving of channels between servers: this server's reserved channels (from the configuration), whether it
/// has switched a channel to reserve, and the reserved mode.
/// </summary>
public class LifecycleHost : ILifecycleHost, IServerReserving, IService
{
    private readonly HashSet<Guid> _reserving = new HashSet<Guid>();
    private readonly List<SecChannel> _disabled = new List<SecChannel>();

    public List<SecChannel> MyAllReservedChannelsDefs { get; private set; } = new List<SecChannel>();

    public List<SecChannel> MyAllReservedChannelsDefsOld { get; set; } = new List<SecChannel>();

    public List<SecChannel> ChangeReservedChannels { get; } = new List<SecChannel>();

    public int ErrorChannelsCount => _disabled.Count;

    public bool IsReservedModeActived
    {
        get { lock (_reserving) return _reserving.Count > 0; }
    }

    public void OnStarting()
    {
        lock (_reserving)
            _reserving.Clear();
    }

    public bool IsReserving(Guid channelId)
    {
        lock (_reserving)
            return _reserving.Contains(channelId);
    }

    public void FillMyReservedChannels(List<SecChannel> reservedChannels) => MyAllReservedChannelsDefs = reservedChannels ?? new List<SecChannel>();

    public void AddDisabledReserveChannel(SecChannel channel) => _disabled.Add(channel);

    public void GetChangedServerSettings()
    {
    }

    public void ClearChangedChannels() => ChangeReservedChannels.Clear();

    public void ClearNotValidChannelsFromDisabledChannels() => _disabled.RemoveAll(c => !MyAllReservedChannelsDefs.Any(r => r.Id == c.Id));

    /// <summary>Whether this server reserves more channels than its licence allows.</summary>
    public bool MyReservedChannelsCalledUsedLicenceCount(int maxReservedChannels) => MyAllReservedChannelsDefs.Count > maxReservedChannels;

    /// <summary>Takes a channel over from its unavailable main server; whether it switched.</summary>
    public bool StartReserveUnavailableServers(Guid channelId)
    {
        lock (_reserving)
            _reserving.Add(channelId);
        return true;
    }

    public void StopReserveAvailableServers(Guid channelId)
    {
        lock (_reserving)
            _reserving.Remove(channelId);
    }
}

/// <summary>The plug-ins' data kept in the configuration (plans).</summary>
public class PluginConfigDataService : Gardalor.Frozen.ConfigStorage.IPluginConfigDataService
{
    private readonly ICommonConfigReader _configReader;

    public PluginConfigDataService(ICommonConfigReader configReader)
    {
        _configReader = configReader;
    }

    public byte[] GetPlan(Guid planId)
    {
        var config = _configReader.GetCommonConfig();
        byte[] plan;
        return config != null && config.PluginSettings.TryGetValue(planId, out plan) ? plan : null;
    }
}

namespace Gardalor.Server
{
    /// <summary>The kind of installation that the server runs as.</summary>
    public abstract class InstallationTypeBase
    {
        public abstract InstallationTypes GetInstallationType();
    }

    public class InstallationTypeSelector : InstallationTypeBase
    {
        private readonly InstallationTypes _type;

        public InstallationTypeSelector(InstallationTypes type)
        {
            _type = type;
        }

        public override InstallationTypes GetInstallationType() => _type;
    }

    /// <summary>What a client reads of the server's update.</summary>
    public interface IServerUpdateInfoReader
    {
        ServerUpdateStates GetUpdateState();
    }
}
