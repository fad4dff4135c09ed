using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;
using GardalorServer;

// The server's own contracts that its files implement and call (missing from the repository, written from their
// callers): the host's sides (IServerLifecycle, IChannelHost, IErrorReporter, AnalyserBase), the keys under which
// CoreServicesModule registers its services, and the interfaces of the channel runtime.

/// <summary>The licence tables of the running server (the channel and server counts that the check keeps).</summary>
public interface IServerLifecycle
{
    int[] K2Arr1 { get; }

    int[] K2Arr2 { get; }
}

/// <summary>The server as its channels and analysers see it.</summary>
public interface IChannelHost
{
    ServerStates GetServerState();

    IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();

    VideoArchiver GetVideoArchiver();

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

    RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);

    ServerStateSaveable TryFetchServerStateSaveable(ServerStateAccess access);

    void StoreServerState();
}

/// <summary>Where the server's errors and messages are reported (its log).</summary>
public interface IErrorReporter
{
    IMcLogger Logger { get; }

    string GetFormattedLogStr(string info);
}

/// <summary>The server as the host of the channel analysers.</summary>
public interface AnalyserBase
{
    bool IsServerAvailable();
}

/// <summary>
/// The program's end as the server sees it (the app host's IAppTerminator, under the name the server gives it):
/// a termination with a code, the callbacks to run when it is asked for, and the state lines it logs.
/// </summary>
public interface IArchiveLogger
{
    void AddCallbackAfterTerminateRequest(Action<int> callback);

    void Terminate(int exitCode, string reason);

    void SetServerState(int code, string message);

    void Log(int code, string message);
}

/// <summary>The server's state (ServerStates) with the saved state of its channels.</summary>
public interface ServerStatesManager : Gardalor.ClientServer.IServerStatesManager
{
    void SetAndSaveState(ServerStates state);

    void SetSessionLimit(int value);

    void LoadConfig();

    string GetConfigFile();

    ServerStateSaveable GetServerInstanceForStateSaving();

    void RequestSyncRegion(ServerStateAccess access, Action action);

    void SaveState();

    void Reset();
}

/// <summary>The reserving of channels between servers: the reserved channels of this server and their state.</summary>
public interface ILifecycleHost : Gardalor.ClientServer.IServerReserving
{
    List<SecChannel> MyAllReservedChannelsDefs { get; }

    List<SecChannel> MyAllReservedChannelsDefsOld { get; set; }

    List<SecChannel> ChangeReservedChannels { get; }

    int ErrorChannelsCount { get; }

    void OnStarting();

    bool IsReserving(Guid channelId);

    void FillMyReservedChannels(List<SecChannel> reservedChannels);

    void AddDisabledReserveChannel(SecChannel channel);

    void GetChangedServerSettings();

    void ClearChangedChannels();

    void ClearNotValidChannelsFromDisabledChannels();

    bool MyReservedChannelsCalledUsedLicenceCount(int maxReservedChannels);

    bool StartReserveUnavailableServers(Guid channelId);

    void StopReserveAvailableServers(Guid channelId);
}

/// <summary>The server's live configuration: loaded, replaced and changed with events.</summary>
public interface ICommonConfigController : ICommonConfigReader
{
    CommonConfig CommonConfig { get; }

    bool ConfigExists { get; }

    event Action CommonConfigChanged;

    event Action CommonConfigReplaced;

    event Action<CommonConfigChangingEventArgs> CommonConfigChanging;

    void Initialize();

    void LoadConfig();

    CommonConfig GetSettings();

    void SetCommonConfig(CommonConfig config);

    void OnConfigChanged();

    void SynchronizedBlock(Action action);

    void ExecuteAfterConfigApplied(Action action);
}

/// <summary>A configuration about to replace the current one.</summary>
public class CommonConfigChangingEventArgs : EventArgs
{
    public CommonConfigChangingEventArgs(SingleServerConfig singleServerConfig)
    {
        SingleServerConfig = singleServerConfig?.Config;
    }

    public CommonConfig SingleServerConfig { get; private set; }
}

/// <summary>Finds the channel analyser of a channel (default or reserved).</summary>
public interface ChannelAlias
{
    ChannelAnalyserReference FindAnalyser(Guid channelId);

    bool HasChannel(Guid channelId);
}

/// <summary>The channel analysers of the server, as the channels and the server host call them.</summary>
public interface ChannelAnalysersController : ChannelAlias
{
    void InitializeAnalysersFabric(ArchiveWriter archiveWriter, ArchiveSynchronizer archiveSynchronizing, IReplicationArchiveProvider replicationArchiveProvider);

    ChannelAnalyser2 CreateAndAddChannelAnalyser(Guid channelId, ServerEventReceiver serverEventReceiver, ChannelInServerType channelType);

    bool HasChannelAnalyser(Guid channelId);

    bool IsReservedChannel(Guid channelId);

    bool HasReplicationAnalyser(Guid channelId);

    ChannelAnalyser2 GetChannelAnalyser(Guid channelId);

    ChannelAnalyser2 GetReservedChannelAnalyser(Guid channelId);

    ChannelAnalyser2 GetReplicatedChannelAnalyser(Guid channelId);

    void RemoveChannelAnalyser(Guid channelId);

    ChannelAnalyser2 GetDefaultChannel(Guid channelId);

    ChannelAnalyser2 GetReservedChannel(Guid channelId);

    ChannelAnalyser2 GetReplicationChannel(Guid channelId);

    void RemoveDefaultChannel(Guid channelId);

    void RemoveReservedChannel(Guid channelId);

    void RemoveReplicationChannel(Guid channelId);

    void RemoveStreamerCore(Guid channelId);

    object GetLocker();

    object GetItems();

    void SetSystemStarted(bool started);

    void BeginStop();

    void StopProcessing();

    void WaitForStop(int timeoutMs);

    void ClearChannels();

    void Reset();
}

/// <summary>The archive of the replicated channels.</summary>
public interface IReplicationArchiveProvider
{
}

/// <summary>The feeds of the server's state that the config synchronizer sends to the config storage.</summary>
public interface IChannelFeedCollection : IDisposable
{
    void AddFeed<T>(T feed) where T : ChannelFeed2;
}

/// <summary>The live side of the archive that the archive info sender reports.</summary>
public interface IRealTimeFuncs
{
}

/// <summary>Registration key of the server's availability (ConfigValue).</summary>
public interface ConfigKey
{
}

/// <summary>Registration key of the server update info reader.</summary>
public interface HostKey
{
}

/// <summary>Registration key of the config synchronizer.</summary>
public interface RouteKey
{
}

/// <summary>Registration key of the licence parameters' holder.</summary>
public interface ConfigControllerKey
{
    LicParams LicenseParameters { get; set; }
}

/// <summary>Registration key of the update service.</summary>
public interface UpdateKey
{
}

/// <summary>Registration key of the watchdog service.</summary>
public interface ChannelRegistry : IDisposable
{
    Task StartAsync();
}

namespace GardalorServer
{
    /// <summary>How a channel runs on this server: its own, reserved for another server, or replicated.</summary>
    public enum ChannelInServerType
    {
        Default,
        Reserved,
        Replication
    }
}

namespace GardalorServer.Watchdog
{
    /// <summary>The command byte of a watchdog frame (the board answers with the command it got, or Error).</summary>
    public enum WatchdogCommandType : byte
    {
        Alive = 0x01,
        Stop = 0x02,
        Reset = 0x03,
        GetInfo = 0x04,
        GetResetStatus = 0x05,
        Error = 0xFF
    }

    /// <summary>A watchdog board on a serial line: one request frame, one answer.</summary>
    internal interface ISerialDevice
    {
        Task<WatchdogResponse> SendAsync(byte[] request, int timeoutMs);
    }

    /// <summary>A session with a watchdog board (WatchdogClient).</summary>
    internal interface IWatchdogSession
    {
        string GetEndpoint();
    }
}
