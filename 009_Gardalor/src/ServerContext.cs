using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The running server as its request processors see it: its id, settings, state and start time. The server's
/// host fills it in when it starts (Initialize, ServerSettings, SetNewServerSettings) and the processors read it.
/// </summary>
public static class ServerContext
{
    private static readonly object Sync = new object();
    private static Guid _serverId;
    private static DateTime _initTimeUtc = DateTime.UtcNow;
    private static IServerStatesManager _statesManager;
    private static bool _isApplyingSingleServerConfig;

    /// <summary>The settings that the server runs with.</summary>
    public static ServerSettings ServerSettings { get; set; }

    /// <summary>Called by the server's host at start: its id and its state manager.</summary>
    public static void Initialize(Guid serverId, IServerStatesManager statesManager)
    {
        lock (Sync)
        {
            _serverId = serverId;
            _statesManager = statesManager;
            _initTimeUtc = DateTime.UtcNow;
        }
    }

    public static Guid GetServerId()
    {
        lock (Sync)
            return _serverId;
    }

    /// <summary>When the server started, in UTC.</summary>
    public static DateTime GetServerInitTime()
    {
        lock (Sync)
            return _initTimeUtc;
    }

    /// <summary>The server's state; None until the host has given its state manager.</summary>
    public static ServerStates GetServerState()
    {
        lock (Sync)
            return _statesManager == null ? ServerStates.None : _statesManager.GetState();
    }

    /// <summary>Where the server finds the mobile gateway that it runs beside itself.</summary>
    public static GatewayResolver GetGatewayResolver()
    {
        return new GatewayResolver(ServerSettings);
    }

    /// <summary>Takes the server out of its blocked state.</summary>
    public static void UnblockServer()
    {
        IServerStatesManager states;
        lock (Sync)
            states = _statesManager;
        if (states != null)
            states.Unblock();
    }

    /// <summary>True while the server applies a new configuration of its own.</summary>
    public static bool IsApplyingSingleServerConfig()
    {
        lock (Sync)
            return _isApplyingSingleServerConfig;
    }

    public static void SetApplyingSingleServerConfig(bool value)
    {
        lock (Sync)
            _isApplyingSingleServerConfig = value;
    }

    public static void SetNewServerSettings(ServerSettings settings)
    {
        ServerSettings = settings;
    }

    /// <summary>The server's live channels (its channel manager); set by the host at start.</summary>
    public static IRtChannelsProvider RtChannels { get; set; }

    /// <summary>The live channel of the camera on this server, or null.</summary>
    public static RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId)
    {
        var channels = RtChannels;
        return channels == null ? null : channels.GetRealTimeCameraChannel(channelId);
    }

    /// <summary>Whether this server runs a live channel of the camera.</summary>
    public static bool HasChannel(Guid channelId)
    {
        var channels = RtChannels;
        return channels != null && channels.IsRealTimeCameraChannelExist(channelId);
    }

    /// <summary>The server's archive (its statistics and readers); set by the host when the archive has started.</summary>
    public static ArchiveReader Archive { get; set; }

    public static ArchiveReader GetArchiveStatistics()
    {
        return Archive;
    }

    /// <summary>The server's own state for its information (reserve, replication, problems, drives); set by the host at start.</summary>
    public static IServerStatusSource StatusSource { get; set; }

    /// <summary>What the server's licence allows; null while the server has no licence (its licence check sets it).</summary>
    public static LicParams LicenseParameters { get; set; }

    public static bool IsReplicationServer()
    {
        var source = StatusSource;
        return source != null && source.IsReplicationServer;
    }

    public static bool IsManualReplicationEnabled()
    {
        var source = StatusSource;
        return source != null && source.IsManualReplicationEnabled;
    }

    public static string GetServerArchiveProblemsDescription()
    {
        var source = StatusSource;
        return source == null ? string.Empty : source.ArchiveProblemsDescription;
    }

    public static string GetServerStateDescription()
    {
        var source = StatusSource;
        return source == null ? string.Empty : source.StateDescription;
    }

    public static string GetIncorrectConfigProblem()
    {
        var source = StatusSource;
        return source == null ? string.Empty : source.IncorrectConfigProblem;
    }

    public static ServerProblems GetServerProblem()
    {
        var source = StatusSource;
        return source == null ? ServerProblems.None : source.ServerProblem;
    }

    public static ServerSubSystemStates GetSubSystemStates()
    {
        var source = StatusSource;
        return source == null || source.SubSystemStates == null ? new ServerSubSystemStates() : source.SubSystemStates;
    }

    public static System.Collections.Generic.List<HardDriveSmartInfo> GetHardDrivesSmart()
    {
        var source = StatusSource;
        return source == null ? null : source.HardDrivesSmart;
    }

    /// <summary>What sends the server's live streams to multicast groups (a MulticastManager), or null.</summary>
    public static object MulticastProvider { get; set; }

    public static object GetMulticastProvider()
    {
        return MulticastProvider;
    }

    /// <summary>Raised with each event that the server's parts hand on (the server's event distribution listens).</summary>
    public static event Action<CoreEvent> CoreEventDistributed;

    public static void DistributeCoreEvent(CoreEvent coreEvent)
    {
        var handler = CoreEventDistributed;
        if (handler != null)
            handler(coreEvent);
    }
}

/// <summary>The address of the mobile gateway, from the gateway port of the server's settings.</summary>
public class GatewayResolver
{
    private readonly ServerSettings _settings;

    public GatewayResolver(ServerSettings settings)
    {
        _settings = settings;
    }

    /// <summary>"http://host:port" of the gateway on the given address of this machine; empty without settings.</summary>
    public string GetInternalWebUrlBasedOnBindingAddress(string host)
    {
        if (_settings == null || _settings.GatewaySettings == null)
            return string.Empty;
        return "http://" + host + ":" + _settings.GatewaySettings.Port;
    }
}
