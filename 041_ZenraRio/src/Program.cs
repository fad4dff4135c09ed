/*
 * Static helpers, plus one instance method, that each forward their arguments to a single call on
 * archive, drive, channel, configuration, session, licensing, protection, streaming, ONVIF/RTSP or
 * .NET I/O and text APIs, and return that call's result unchanged. None of the static helpers
 * reads or writes fields, and none checks its inputs. Several helpers form short chains in which
 * one helper's result is the next helper's argument, such as archive store to config binding to
 * frame source, or hub to session request to authorized session. DisposeBase is the only member
 * that touches instance state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Common;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.Protection;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Util;
using Guardant;
using Localization;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
    /// <summary>
    /// All five arguments reach the ArchiveManager constructor in the same order, and the new
    /// manager is returned with no further setup.
    /// </summary>
    internal static ArchiveManager CreateArchiveManager(ArchiveConfig archiveConfig, bool supressFramesTimestampsWarnings, ArchiveDriveContext driveContext, FrameDecodingService frameDecodingService, ICommonConfigReader commonConfigReader)
    {
        var result = new ArchiveManager(archiveConfig, supressFramesTimestampsWarnings, driveContext, frameDecodingService, commonConfigReader);
        return result;
    }

    internal static void SetArchiveEnabled(ArchiveManager archiveManager, Guid id, bool enabled)
    {
        archiveManager.SetArchiveEnabled(id, enabled);
    }

    internal static bool CheckArchiveState(ArchiveManager archiveManager)
    {
        return archiveManager.CheckState();
    }

    internal static void ReloadArchiveDrives(ArchiveDriveContext driveContext)
    {
        ArchiveDriveLoader.ReloadDrives(driveContext);
    }

    /// <summary>
    /// The four lists are reference objects handed to the loader, so anything the loader records in
    /// them (invalid or duplicate hardware drives, logic drive ids, volumes) is visible to the
    /// caller once this returns. The archive is identified by archiveId.
    /// </summary>
    internal static void LoadLogicDrivesConfigsFor(ArchiveDriveContext driveContext, List<ArchiveDriveSettings> invalidHardwareDrives, List<ArchiveDriveSettings> duplicateHardwareDrives, List<Guid> duplicateLogicDrives, List<string> duplicateVolumes, ArchiveConfig archiveConfig,
Guid archiveId)
    {
        ArchiveDriveLoader.LoadLogicDrivesConfigs(driveContext, invalidHardwareDrives, duplicateHardwareDrives, duplicateLogicDrives, duplicateVolumes, archiveConfig, archiveId);
    }

    internal static void PersistServerSettings(ServerConfigStorage dbHelper, Gardalor.Config.ServerSettings ss)
    {
        dbHelper.SaveServerSettings(ss);
    }

    /// <summary>
    /// This takes the same four collector lists as LoadLogicDrivesConfigsFor, but it gives the
    /// loader the ArchiveManager instead of the drive context and calls LoadLogicDrivesFromDisks.
    /// Entries the loader adds stay in the caller's lists.
    /// </summary>
    internal static void ScanLogicDrivesFromDisks(ArchiveManager archiveManager, List<ArchiveDriveSettings> invalidHardwareDrives, List<ArchiveDriveSettings> duplicateHardwareDrives, List<Guid> duplicateLogicDrives, List<string> duplicateVolumes, ArchiveConfig archiveConfig,
Guid archiveId)
    {
        ArchiveDriveLoader.LoadLogicDrivesFromDisks(archiveManager, invalidHardwareDrives, duplicateHardwareDrives, duplicateLogicDrives, duplicateVolumes, archiveConfig, archiveId);
    }

    /// <summary>
    /// With no encoding or leaveOpen argument, this BinaryWriter writes strings as UTF-8, and
    /// disposing it also closes the wrapped stream.
    /// </summary>
    internal static BinaryWriter CreateBinaryWriter(Stream stream)
    {
        return new BinaryWriter(stream);
    }

    /// <summary>
    /// Writes the double as eight little-endian IEEE 754 bytes and advances the stream by 8. For
    /// example, 1.0 becomes 00 00 00 00 00 00 F0 3F.
    /// </summary>
    internal static void WriteDouble(BinaryWriter writer, double value)
    {
        writer.Write(value);
    }

    internal static void ProcessPendingArchive(PendingArchiveProcessor processor)
    {
        processor.Process();
    }

    internal static void SetServerState(ServerStatesManager statesManager, ServerStates serverState)
    {
        statesManager.SetAndSaveState(serverState);
    }

    /// <summary>
    /// The parameter order here is (thread, name, param), but ThreadUtils.StartThread receives
    /// (thread, param, name). Keep that mapping when changing either signature, because name and
    /// param are passed as string and object, so a swapped string would still compile.
    /// </summary>
    internal static void StartNamedThread(ParameterizedThreadStart thread, string name, object param)
    {
        ThreadUtils.StartThread(thread, param, name);
    }

    internal static ArchiveInfoToStorageSender CreateArchiveInfoSender(IRealTimeFuncs realTimeFuncs, ISingleServerConfigReader singleServerConfigReader)
    {
        return new ArchiveInfoToStorageSender(realTimeFuncs, singleServerConfigReader);
    }

    internal static ArchiveStartupContext CreateDiskMonitor(ArchiveManager archiveManager)
    {
        return new ArchiveStartupContext(archiveManager);
    }

    internal static ConfigMap CreateConfigMap()
    {
        return ConfigMap.Create();
    }

    internal static void ApplyMapEntry(ConfigMap map, ConfigMapEntry entry)
    {
        map.Apply(entry);
    }

    internal static void InitializeSession(ArchiveDriveContext driveContext)
    {
        driveContext.CheckArchiveDrivesAreLocal();
    }

    internal static ArchiveChannelBinding GetChannelThinningsPlan(SecChannel secChannel, TimeSyncService timeSyncService)
    {
        return ArchiveChannelBinding.GetThinningsPlanForChannel(secChannel, timeSyncService);
    }

    internal static Guid GetChannelId(SecChannel secChannel)
    {
        return secChannel.Id;
    }

    internal static string GetChannelName(SecChannel secChannel)
    {
        return secChannel.Name;
    }

    /// <summary>
    /// The bool from TryRegisterChannel is returned as is. This helper does nothing on false, so
    /// the caller must test the result to know whether registration happened.
    /// </summary>
    internal static bool TryRegisterArchiveChannel(ArchiveManager archiveManager, Guid volumeId, Guid logicDriveId, string channelName, ArchiveChannelType channelType, ArchiveChannelBinding channelDiskPlan)
    {
        return archiveManager.TryRegisterChannel(volumeId, logicDriveId, channelName, channelType, channelDiskPlan);
    }

    /// <summary>
    /// Returns a binding from the parameterless constructor. GetChannelThinningsPlan, by contrast,
    /// derives one from a channel and a time sync service.
    /// </summary>
    internal static ArchiveChannelBinding CreateThinningsPlan()
    {
        return new ArchiveChannelBinding();
    }

    internal static void ApplyThinningsPlan(ArchiveChannelBinding channelBinding, ReplicationSettings replicationSettings)
    {
        channelBinding.Apply(replicationSettings);
    }

    internal static void DisposeArchiveServices(ArchiveManager archiveManager)
    {
        archiveManager.DisposeServices();
    }

    /// <summary>
    /// The message comes from the Localization string table rather than being written in this file.
    /// </summary>
    internal static string GetArchiveCriticalProblemMessage()
    {
        return Strings.GardalorServer.ArchiveCriticalProblemFound;
    }

    internal static bool VerifyProtectionCheck(int code, string name, bool feature)
    {
        return ProtectionVerifier.Verify(code, name, feature);
    }

    internal static bool IsChannelDisabled(SecChannel secChannel)
    {
        return secChannel.IsDisabled;
    }

    internal static bool HasChannelConfig(ChannelAlias channelAlias, Guid id)
    {
        return channelAlias.HasChannel(id);
    }

    internal static ChannelFullConfig FindChannelConfigById(IChannelsConfigReader channelsConfigReader, Guid id)
    {
        return channelsConfigReader.FindChannelConfig(id);
    }

    internal static SecChannel GetChannelDefinition(ChannelFullConfig channelFullConfig)
    {
        return channelFullConfig.ChDef;
    }

    internal static bool IsPushToCloudEnabled(SecChannel secChannel)
    {
        return secChannel.PushToCloud;
    }

    /// <summary>
    /// Starting and stopping are separate calls keyed only by the channel id, so the store gets no
    /// other context about the channel.
    /// </summary>
    internal static void BeginChannelRecording(ChannelStore channelStore, Guid id)
    {
        channelStore.StartChannel(id);
    }

    internal static void StopChannelRecording(ChannelStore channelStore, Guid id)
    {
        channelStore.StopChannel(id);
    }

    internal static bool IsMulticastEnabled(SecChannel secChannel)
    {
        return secChannel.MulticastEnabled;
    }

    /// <summary>
    /// Builds a new two-element array on every call, with the main stream settings at index 0 and
    /// the extracted sub-stream at index 1. Code that indexes into the result depends on that
    /// order. ExtractSubStreamParameters runs again on each call rather than being cached.
    /// </summary>
    internal static SubStreamParameters[] GetChannelSubStreams(SecChannel secChannel)
    {
        return new[] { secChannel.MainStreamSettings, secChannel.ExtractSubStreamParameters() };
    }

    internal static StreamTypes GetSubStreamType(SubStreamParameters subStreamParameter)
    {
        return subStreamParameter.StreamType;
    }

    internal static void SetStreamType(ChannelManager manager, Guid securityChannelId, StreamTypes streamType)
    {
        manager.SetStreamType(securityChannelId, streamType);
    }

    internal static void ReportServerProblem(ServerProblems serverState)
    {
        ServerProblemReporter.Report(serverState);
    }

    internal static Gardalor.RealTimeFrameProviding.ServerRealTimeSystemEventsChannel CreateRealTimeEventsChannel()
    {
        return new Gardalor.RealTimeFrameProviding.ServerRealTimeSystemEventsChannel();
    }

    internal static IMcLogger GetMcLogger()
    {
        return ErrorLog.CreateMcLogger();
    }

    /// <summary>
    /// This starts a chain with GetSessionHandle and RunSession: archive store to
    /// ServerConfigBinding to FrameSource to Start. ShutdownSessionHandle calls Stop on the same
    /// FrameSource type.
    /// </summary>
    internal static ServerConfigBinding CreateSessionContext(ArchiveStore archiveStore)
    {
        return archiveStore.GetConfigBinding();
    }

    internal static FrameSource GetSessionHandle(ServerConfigBinding configBinding)
    {
        return configBinding.GetFrameSource();
    }

    internal static void RunSession(FrameSource frameSource)
    {
        frameSource.Start();
    }

    internal static ChannelsSource CreateStreamPipe(StreamHub streamHub)
    {
        return new ChannelsSource(streamHub);
    }

    /// <summary>
    /// Each Create*Notifier helper returns a ChannelFeed2 from NotifierFactory. Only the stream,
    /// unauthorized-device and lost-connection variants take inputs. The other three take none.
    /// </summary>
    internal static ChannelFeed2 CreateStorageNotifier()
    {
        return NotifierFactory.CreateStorageNotifier();
    }

    internal static ChannelFeed2 CreateNetworkNotifier()
    {
        return NotifierFactory.CreateNetworkNotifier();
    }

    internal static ChannelFeed2 CreateRecordingNotifier()
    {
        return NotifierFactory.CreateRecordingNotifier();
    }

    internal static ChannelFeed2 CreateNotifierForStream(StreamHub streamHub)
    {
        return NotifierFactory.CreateNotifierForStream(streamHub);
    }

    internal static ChannelFeed2 CreateLicenseNotifier()
    {
        return NotifierFactory.CreateLicenseNotifier();
    }

    /// <summary>
    /// Maps to CreateServerDeviceUnauthorizedIssueNotifier, with the config reader and real-time
    /// channel provider passed in the same order. CreateLostConnectionNotifier below follows the
    /// same pattern.
    /// </summary>
    internal static ChannelFeed2 CreateUnauthorizedDeviceNotifier(IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider)
    {
        return NotifierFactory.CreateServerDeviceUnauthorizedIssueNotifier(channelsConfigReader, rtChannelsProvider);
    }

    internal static ChannelFeed2 CreateLostConnectionNotifier(IChannelsConfigReader channelsConfigReader, IRtChannelsProvider rtChannelsProvider)
    {
        return NotifierFactory.CreateServerDeviceLostConnectionIssueNotifier(channelsConfigReader, rtChannelsProvider);
    }

    internal static PerformanceMonitor GetChannelsReaderSource(ArchiveStore archiveStore)
    {
        return archiveStore.GetPerformanceMonitor();
    }

    internal static PerformanceSource GetPerformanceInfoSource(PerformanceMonitor performanceMonitor)
    {
        return performanceMonitor.GetSource();
    }

    /// <summary>
    /// This is the last step of the chain archive store to PerformanceMonitor to PerformanceSource
    /// to PerformanceServerInfo. PerformanceInfoMapper.Map does the conversion from source to info.
    /// </summary>
    internal static PerformanceServerInfo GetPerformanceServerInfo(PerformanceSource performanceSource)
    {
        return PerformanceInfoMapper.Map(performanceSource);
    }

    internal static void ReleaseLicenseSlot(Guid server_id)
    {
        EventInitiatorFactory.Release(server_id);
    }

    internal static ServerStartedEvent CreateServerStartedEvent()
    {
        return new Gardalor.RealTimeFrameProviding.ServerStartedEvent();
    }

    internal static void SetSessionLimit(ServerStatesManager statesManager, int value)
    {
        statesManager.SetSessionLimit(value);
    }

    /// <summary>
    /// If path is rooted, Path.Combine returns it and drops folderPath. On Windows, ("C:\\cfg",
    /// "a.lic") gives "C:\\cfg\\a.lic", but ("C:\\cfg", "D:\\a.lic") gives "D:\\a.lic". A null for
    /// either argument throws ArgumentNullException.
    /// </summary>
    internal static string CombinePaths(string folderPath, string path)
    {
        return Path.Combine(folderPath, path);
    }

    /// <summary>
    /// File.Exists returns false instead of throwing for null, empty, malformed or inaccessible
    /// paths, and for a directory. A false result therefore does not tell "absent" apart from
    /// "unreadable".
    /// </summary>
    internal static bool FileExists(string path)
    {
        return File.Exists(path);
    }

    /// <summary>
    /// string.Format throws FormatException if format uses an index above {1}, and
    /// ArgumentNullException if format is null. Null arguments print as empty text. For example,
    /// ("{0} of {1}", 3, 10) gives "3 of 10".
    /// </summary>
    internal static string FormatTwoValues(string format, object arg0, object arg1)
    {
        return string.Format(format, arg0, arg1);
    }

    internal static string GetInstallPath()
    {
        return AppPaths.GetConfigFolder();
    }

    /// <summary>
    /// With three parts, a rooted later segment restarts the result. On Windows, ("C:\\a", "b",
    /// "c.txt") gives "C:\\a\\b\\c.txt", while ("C:\\a", "\\b", "c.txt") gives "\\b\\c.txt".
    /// </summary>
    internal static string CombineFilePath(string firstPath, string secondPath, string thirdPath)
    {
        return Path.Combine(firstPath, secondPath, thirdPath);
    }

    /// <summary>
    /// Plain concatenation with no separators. A null argument adds nothing, so ("a", null, "b",
    /// "c") gives "abc".
    /// </summary>
    internal static string ConcatFourStrings(string firstValue, string secondValue, string thirdValue, string fourthValue)
    {
        return firstValue + secondValue + thirdValue + fourthValue;
    }

    /// <summary>
    /// There are two separate port sources, this command-line value and GetConfiguredServerPort's
    /// config value. Neither helper consults the other.
    /// </summary>
    internal static int GetCommandLineServerPort(CommandLineArgs commandLineArgs)
    {
        return commandLineArgs.ServerPort;
    }

    internal static int GetConfiguredServerPort(ISingleServerConfigReader singleServerConfigReader)
    {
        return singleServerConfigReader.GetServerPort();
    }

    /// <summary>
    /// TryGetServerId's result is a plain Guid with no success flag, so any failure has to show in
    /// the Guid value itself.
    /// </summary>
    internal static Guid GetServerId(ISingleServerConfigReader singleServerConfigReader)
    {
        return singleServerConfigReader.TryGetServerId();
    }

    internal static Guid GetServerSettingsCopy(ServerConfigStorage dbHelper)
    {
        return dbHelper.GenerateServerId();
    }

    internal static ServerConfigHub GetChannelByIndex(SecurityManager securityManager, int index)
    {
        return securityManager.GetConfigHub(index);
    }

    /// <summary>
    /// Uses += on SingleServerConfigChanged, so each call adds another handler. Registering the
    /// same action twice makes it run twice per change, and the hub holds a reference to action and
    /// its target.
    /// </summary>
    internal static void AddSingleServerConfigListener(ServerConfigHub configHub, Action<SingleServerConfig> action)
    {
        configHub.SingleServerConfigChanged += action;
    }

    /// <summary>
    /// Unlike AddSingleServerConfigListener, this and the two helpers after it go through Subscribe
    /// methods on the hub. How duplicate handlers are treated is therefore up to the hub.
    /// </summary>
    internal static void SubscribeAvailabilityChanged(ServerConfigHub configHub, Action<AvailabilityStatus> action)
    {
        configHub.SubscribeAvailabilityChanged(action);
    }

    internal static void SubscribeChannelAdded(ServerConfigHub configHub, Action<Guid> action)
    {
        configHub.SubscribeChannelAdded(action);
    }

    internal static void SubscribeChannelRemoved(ServerConfigHub configHub, Action<Guid> action)
    {
        configHub.SubscribeChannelRemoved(action);
    }

    internal static SingleServerConfig GetSingleServerConfig(ISingleServerConfigReader singleServerConfigReader)
    {
        return singleServerConfigReader.TryGetSingleServerConfig();
    }

    internal static Guid GetCommonConfigRevision(CommonConfig commonConfig)
    {
        return commonConfig.RevId;
    }

    internal static int GetSecChannelsCount(ChannelsConfig channelsConfig)
    {
        return channelsConfig.SecChannelsCount;
    }

    /// <summary>
    /// Joins with no separator, treating a null part as empty. For example, ("Error: ", "disk")
    /// gives "Error: disk".
    /// </summary>
    internal static string ConcatStrings(string message, string source)
    {
        return message + source;
    }

    /// <summary>
    /// This passes no config, whereas ApplyCommonConfig hands over a CommonConfig object. Both go
    /// to the same controller interface.
    /// </summary>
    internal static void NotifyConfigChanged(ICommonConfigController commonConfigController)
    {
        commonConfigController.OnConfigChanged();
    }

    internal static void ApplyCommonConfig(ICommonConfigController commonConfigController, CommonConfig commonConfig)
    {
        commonConfigController.SetCommonConfig(commonConfig);
    }

    internal static ArchiveSender ResolveConfigRecord(ChannelSubscriber subscriber, ConfigRecord record)
    {
        return subscriber.Resolve(record);
    }

    internal static bool IsStreamStatisticDisabled(DebugServerParams debugServerParams)
    {
        return debugServerParams.DisableStreamStatistic;
    }

    internal static void TerminateStatisticsUpdater(StreamStatisticsUpdater streamStatisticsUpdater)
    {
        streamStatisticsUpdater.Terminate();
    }

    /// <summary>
    /// getCommonConfig is a delegate, so the updater gets a way to fetch CommonConfig whenever it
    /// invokes it, not one fixed snapshot taken here.
    /// </summary>
    internal static StreamStatisticsUpdater CreateStreamStatisticsUpdater(FrameDecodingService frameDecodingService, Guid id, Func<CommonConfig> getCommonConfig)
    {
        return new Gardalor.RealTimeFrameProviding.Statistics.StreamStatisticsUpdater(frameDecodingService, id, getCommonConfig);
    }

    internal static ServerProblems GetDefaultServerProblems()
    {
        return ServerProblemReporter.GetDefault();
    }

    internal static Gardalor.Config.ServerSettings GetServerSettings(ISingleServerConfigReader singleServerConfigReader)
    {
        return singleServerConfigReader.TryGetServerSettings();
    }

    internal static Gardalor.Config.ServerSettings GenerateServerSettings(ServerConfigStorage dbHelper)
    {
        return dbHelper.GenerateNewServerSettings();
    }

    /// <summary>
    /// The nullable flag passes through unchanged, with no default substituted. Callers must handle
    /// null as a third case alongside true and false.
    /// </summary>
    internal static bool? GetPortOpeningEnabled(Gardalor.Config.ServerSettings ss)
    {
        return ss.IsPortOpeningEnable;
    }

    internal static TcpRangesService GetAuthorizatorHolder(ArchiveStore archiveStore)
    {
        return archiveStore.GetAuthorizatorHolder();
    }

    internal static bool CheckAuthorization(TcpRangesService tcpRangesService, int connectionPort, string commandServerPassword)
    {
        return tcpRangesService.CheckRestictionsByOccupiedPort(connectionPort, commandServerPassword);
    }

    /// <summary>
    /// Both ports are ints and come first, so swapping commandServerPort and sortQueryPort compiles
    /// without complaint. The order must match the AuthorizedSession constructor exactly.
    /// </summary>
    internal static AuthorizedSession CreateAuthorizedSession(int commandServerPort, int sortQueryPort, string commandServerPassword, IAuthorizator arcAuthorizator)
    {
        return new AuthorizedSession(commandServerPort, sortQueryPort, commandServerPassword, arcAuthorizator);
    }

    /// <summary>
    /// Session flow through these helpers: the hub creates a SessionRequest, SendSessionRequest
    /// hands it to the AuthorizedSession, TryStartSession returns Start's bool, and ShutdownSession
    /// calls Stop.
    /// </summary>
    internal static SessionRequest CreateSessionRequest(ServerConfigHub configHub)
    {
        return configHub.CreateSessionRequest();
    }

    internal static void SendSessionRequest(AuthorizedSession session, SessionRequest sessionRequest)
    {
        session.Send(sessionRequest);
    }

    internal static bool TryStartSession(AuthorizedSession session)
    {
        return session.Start();
    }

    internal static LtvGorizontEdition GetCurrentEdition()
    {
        return LtvGorizontEditionCapabilities.GetCurrentServerEdition();
    }

    /// <summary>
    /// The edition is an argument, so this can check any edition, not only the one
    /// GetCurrentEdition returns.
    /// </summary>
    internal static bool IsUpnpSupported(LtvGorizontEdition currentEdition)
    {
        return LtvGorizontEditionCapabilities.IsSupportUpnp(currentEdition);
    }

    /// <summary>
    /// This nullable setting is passed through as is, so null reaches the caller unchanged.
    /// </summary>
    internal static bool? GetUseUpnp(Gardalor.Config.ServerSettings ss)
    {
        return ss.IsUseUpnp;
    }

    internal static string GetPushServerPassword(Gardalor.Config.ServerSettings ss)
    {
        return ss.PushServerPassword;
    }

    /// <summary>
    /// serverHostAddress and serverIpAddress are adjacent strings, so the compiler cannot catch
    /// them being swapped.
    /// </summary>
    internal static ChannelStore CreateChannelStore(IChannelsConfigReader channelsConfigReader, string serverHostAddress, string serverIpAddress, string pushServerPassword)
    {
        return new ChannelStore(channelsConfigReader, serverHostAddress, serverIpAddress, pushServerPassword);
    }

    internal static IEnumerable<SecChannel> GetSecChannels(ChannelsConfig channelsConfig)
    {
        return channelsConfig.SecChannels;
    }

    internal static bool CheckLicenseStatus()
    {
        return AppInfo.CheckLicenseStatus();
    }

    internal static bool IsGatewayForbidden(GatewaySettings gs)
    {
        return gs.ForbidGateway;
    }

    internal static bool HasFeatureEnabled(ServerEventsSink t)
    {
        return t.HasFeatureEnabled();
    }

    internal static LicenseManager GetLicenseManager()
    {
        return LicenseManager.Holder.GetInstance();
    }

    internal static void ReleaseLicenseManager(LicenseManager licenseManager)
    {
        LicenseReleaser.Release(licenseManager);
    }

    /// <summary>
    /// Encoding.ASCII turns any character above 0x7F into '?' when encoding, and any byte above
    /// 0x7F into '?' when decoding. Non-ASCII text does not round-trip.
    /// </summary>
    internal static Encoding GetAsciiEncoding()
    {
        return Encoding.ASCII;
    }

    internal static void ReleaseResources(ResourceOwner resourceOwner)
    {
        resourceOwner.ReleaseResources();
    }

    internal static StreamChannelsHolder GetStreamChannelsHolder(ArchiveStore archiveStore)
    {
        return archiveStore.GetStreamChannelsHolder();
    }

    internal static bool IsLicenseParamsInvalid(ServerConfigHub configHub, LicParams licParams)
    {
        return configHub.IsLicenseParamsIncorrect(licParams);
    }

    internal static Dictionary<Guid, string> GetExcessChannelsByGuid(LicParams licParams, CommonConfig cdnCfgForProtection, Guid secChannelId)
    {
        return LicenseCheckHelper.GetExcessChannels(licParams, cdnCfgForProtection, secChannelId);
    }

    internal static SecChannel FindChannelById(ChannelsConfig channelsConfig, Guid channelId)
    {
        return channelsConfig.GetChannel(channelId);
    }

    /// <summary>
    /// Same rules as FormatTwoValues, with valid indexes {0} to {2}. For example, ("{0}-{1}-{2}",
    /// 1, 2, 3) gives "1-2-3".
    /// </summary>
    internal static string FormatThreeValues(string format, object arg0, object arg1, object arg2)
    {
        return string.Format(format, arg0, arg1, arg2);
    }

    internal static void RemoveChannel(ChannelsConfig channelsConfig, Guid id)
    {
        channelsConfig.RemoveSecChannel(id);
    }

    internal static string ComputeFileMd5(string filePath)
    {
        return MD5Helper.MD5HashFromFile(filePath);
    }

    /// <summary>
    /// String == is ordinal and case-sensitive, so "ABC1" and "abc1" differ and two nulls compare
    /// equal. A hash string from ComputeFileMd5 therefore has to match the expected text exactly,
    /// including letter case.
    /// </summary>
    internal static bool AreStringsEqual(string mD5Hash, string mD5)
    {
        return mD5Hash == mD5;
    }

    internal static RTSPServerSettings GetRtspSettings(Gardalor.Config.ServerSettings ss)
    {
        return ss.RtspServerSettings;
    }

    internal static bool IsRtspEnabled(RTSPServerSettings rtspSettings)
    {
        return rtspSettings.IsEnabled;
    }

    internal static int GetRtspPort(RTSPServerSettings rtspSettings)
    {
        return rtspSettings.Port;
    }

    internal static bool IsMjpegEnabled(RTSPServerSettings rtspSettings)
    {
        return rtspSettings.IsMjpegEnabled;
    }

    internal static OnvifServerSettings GetOnvifSettings(Gardalor.Config.ServerSettings ss)
    {
        return ss.OnvifServerSettings;
    }

    internal static OnvifService CreateOnvifService(IAuthorizator authorizator, OnvifServerSettings onvifServerSettings)
    {
        return new OnvifService(authorizator, onvifServerSettings);
    }

    /// <summary>
    /// The seven arguments reach EventBridge in the same order. serverPort and connectionTimeoutSec
    /// are both ints, so swapping them compiles.
    /// </summary>
    internal static EventBridge CreateOnvifServer(OnvifHost onvifHost, FrameDecodingService frameDecodingService, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader, bool supressFramesTimestampsWarnings, int serverPort,
int connectionTimeoutSec)
    {
        return new EventBridge(onvifHost, frameDecodingService, authorizator, channelsConfigReader, supressFramesTimestampsWarnings, serverPort, connectionTimeoutSec);
    }

    internal static void StartOnvifServer(EventBridge bridge)
    {
        bridge.Start();
    }

    internal static bool IsOnvifEnabled(OnvifServerSettings onvifSettings)
    {
        return onvifSettings.IsEnabled;
    }

    internal static string GetOnvifPlainPassword(OnvifServerSettings onvifSettings)
    {
        return onvifSettings.PlainPassword;
    }

    /// <summary>
    /// soapHandlingQueueLimit and soapHandlingThreadsCount are adjacent ints, so their order must
    /// match RtspServer's parameters exactly.
    /// </summary>
    internal static RtspServer CreateRtspServer(int soapHandlingQueueLimit, int soapHandlingThreadsCount, Guid serverId, RTSPServerSettings rtspSettings, string serverHostAddress, IChannelsConfigReader channelsConfigReader, IRtChannelsController rtChannelsController)
    {
        return new RtspServer(soapHandlingQueueLimit, soapHandlingThreadsCount, serverId, rtspSettings, serverHostAddress, channelsConfigReader, rtChannelsController);
    }

    internal static RtspServerHost CreateRtspServerHost(RtspServer rtspServer)
    {
        return RtspServerHost.Create(rtspServer);
    }

    /// <summary>
    /// The time limit is a DateTime? and can be null, which callers must handle apart from any
    /// date. GetLicenseTimeLimitText gives the same limit as text.
    /// </summary>
    internal static DateTime? GetLicenseTimeLimit(LicParams licParams)
    {
        return licParams.TimeLimit;
    }

    internal static string GetLicenseTimeLimitText(LicParams licParams)
    {
        return licParams.TimeLimitStringValue;
    }

    internal static bool IsProtectionPresent()
    {
        return ChannelLimits.IsProtectionPresent();
    }

    /// <summary>
    /// whatToDo is passed by ref, so GuardantApi.LogIn can change the caller's variable. The int
    /// status is returned for the caller to interpret.
    /// </summary>
    internal static int ReadProtectedData(Guardant.Handle handle, int fmt, ref bool whatToDo)
    {
        return GuardantApi.LogIn(handle, fmt, ref whatToDo);
    }

    internal static IEnumerable<int> GetProtectionCodes()
    {
        return ConfigStorageWriter.GetFeatureCodes();
    }

    internal static void ReleaseProtectionKey()
    {
        ChannelLimits.Release();
    }

    internal static bool IsProtectionKeyAvailable()
    {
        return ChannelLimits.IsKeyAvailable();
    }

    internal static uint GetProtectionVersion()
    {
        return GuardantApi.GetVersion();
    }

    internal static LicParams CreateLicParams(IList<int> lic)
    {
        return new LicParams(lic);
    }

    internal static string GetLicenseLogString(LicParams licParams)
    {
        return LicenseCheckHelper.GetLicLogStr(licParams);
    }

    /// <summary>
    /// Convert.FromBase64String ignores whitespace. It throws FormatException for a bad length or
    /// invalid characters, and ArgumentNullException for null. For example, "AQID" decodes to the
    /// bytes 1, 2, 3.
    /// </summary>
    internal static byte[] DecodeBase64(string result)
    {
        return Convert.FromBase64String(result);
    }

    /// <summary>
    /// new string(null) gives an empty string rather than throwing. Otherwise the characters are
    /// copied, so later changes to the array do not alter the string.
    /// </summary>
    internal static string CreateStringFromChars(char[] chars)
    {
        return new string(chars);
    }

    /// <summary>
    /// With no encoding argument, this BinaryReader reads strings as UTF-8 and closes the wrapped
    /// stream when disposed.
    /// </summary>
    internal static BinaryReader CreateBinaryReader(Stream stream)
    {
        return new BinaryReader(stream);
    }

    /// <summary>
    /// Reads four little-endian bytes and advances the stream by 4, so 01 00 00 00 gives 1. It
    /// throws EndOfStreamException if fewer than four bytes remain.
    /// </summary>
    internal static uint ReadUInt32(BinaryReader binaryReader)
    {
        return binaryReader.ReadUInt32();
    }

    /// <summary>
    /// Returns the new absolute position. Seek(-4, SeekOrigin.End) on a 100-byte stream returns 96.
    /// A stream that cannot seek throws NotSupportedException.
    /// </summary>
    internal static long SeekStream(Stream stream, long value, SeekOrigin seekOrigin)
    {
        return stream.Seek(value, seekOrigin);
    }

    /// <summary>
    /// Stream.Read can return fewer than hdrSize bytes even before the end, and returns 0 at end of
    /// stream or when hdrSize is 0. Callers needing a full header must compare the count or loop.
    /// </summary>
    internal static int ReadStreamBytes(Stream stream, byte[] data, int index, int hdrSize)
    {
        return stream.Read(data, index, hdrSize);
    }

    /// <summary>
    /// Reads eight little-endian bytes and advances by 8. It throws EndOfStreamException when fewer
    /// remain.
    /// </summary>
    internal static long ReadInt64Value(BinaryReader binaryReader)
    {
        return binaryReader.ReadInt64();
    }

    internal static GrdAlgNum ToGrdAlgNum(uint value)
    {
        return (GrdAlgNum)value;
    }

    internal static GrdAM AddGrdAm(GrdAM am, GrdAM cur_res)
    {
        return am + cur_res;
    }

    internal static ProductTypes GetProductType(LicParams licParams)
    {
        return licParams.ProductType;
    }

    internal static bool IsProductEditionValid()
    {
        return AppInfo.IsProductEditionValid();
    }

    /// <summary>
    /// The first of two steps: DetermineProductEdition derives the edition from LicParams, and
    /// GetProductEditionName then turns that edition into text.
    /// </summary>
    internal static ProductEditions ResolveProductEdition(LicParams licParams)
    {
        return LicenseCheckHelper.DetermineProductEdition(licParams);
    }

    internal static string GetProductEditionName(ProductEditions productEdition)
    {
        return LicenseCheckHelper.GetProductEditionString(productEdition);
    }

    internal static SystemInfo CreateSystemInfo()
    {
        return SystemInfoProvider.Create();
    }

    internal static string GetSystemInfoText(SystemInfo systemInfo)
    {
        return systemInfo.GetText();
    }

    /// <summary>
    /// The result is only negative, zero or positive, not specifically -1, 0 or 1. Null sorts
    /// before any string. For example, ("a", "B", StringComparison.OrdinalIgnoreCase) is negative.
    /// </summary>
    internal static int CompareStrings(string strA, string strB, StringComparison comparisonType)
    {
        return string.Compare(strA, strB, comparisonType);
    }

    internal static HardwareInfoSource GetHardwareInfoSource(ArchiveStore archiveStore)
    {
        return archiveStore.GetHardwareInfoSource();
    }

    internal static string GetServiceText(ServiceDescriptor serviceDescriptor)
    {
        return serviceDescriptor.GetDescription();
    }

    internal static ServiceControllerStatus GetServiceStatus(HardwareInfoSource hardwareInfoSource, string serviceName)
    {
        return hardwareInfoSource.GetServiceStatus(serviceName);
    }

    internal static void LogServiceException(IErrorReporter reporter, Exception ex, string format)
    {
        ErrorReporter.Report(reporter, ex, format);
    }

    internal static LicFileTypes GetLicFileType(byte[] licenseKeys)
    {
        return ChannelLimits.GetLicenseFileType(licenseKeys);
    }

    internal static byte[] ConvertUlongToBytes(ulong i)
    {
        return ConfigStorageWriter.GetKeyBlobFromId(i);
    }

    internal static Guid GetLicFileGuid(LicFileTypes typeOfLicense)
    {
        return ChannelLimits.GetLicenseFileId(typeOfLicense);
    }

    internal static ServerStoppingEvent CreateServerStoppingEvent()
    {
        return new Gardalor.RealTimeFrameProviding.ServerStoppingEvent();
    }

    internal static void StopArchiveSender(ArchiveInfoToStorageSender archiveInfoToStorageSender)
    {
        archiveInfoToStorageSender.Stop();
    }

    /// <summary>
    /// Calls Dispose, so the ArchiveInfoService must not be used after this helper runs.
    /// </summary>
    internal static void ShutdownService(ArchiveInfoService archiveInfoService)
    {
        archiveInfoService.Dispose();
    }

    internal static void DisposeOnvifServer(EventBridge bridge)
    {
        bridge.Dispose();
    }

    /// <summary>
    /// The only instance member here. The null-conditional operator skips a smartInfoCollector that
    /// was never set instead of throwing. The field is not cleared afterward, so calling this again
    /// calls Dispose on the same object again.
    /// </summary>
    internal void DisposeBase()
    {
        smartInfoCollector?.Dispose();
    }

    internal static void ShutdownSource(LockObject t)
    {
        t.Stop();
    }

    internal static void ShutdownSession(AuthorizedSession session)
    {
        session.Stop();
    }

    internal static void ShutdownArchiveManager(ArchiveManager archiveManager)
    {
        archiveManager.Stop();
    }

    /// <summary>
    /// Returns the Task without awaiting it, so the work may still be running when this returns.
    /// Exceptions stored in the task surface only when the caller awaits or inspects it.
    /// </summary>
    internal static Task RunAsyncOperation(AlertDispatcher dispatcher)
    {
        return dispatcher.RunAsync();
    }

    internal static void ShutdownSessionHandle(FrameSource source)
    {
        source.Stop();
    }

    internal static void DisposeResource(IChannelFeedCollection channelFeeds)
    {
        channelFeeds.Dispose();
    }

    internal static void StopEventProcessors()
    {
        RealTimeCameraChannel.StopEventProcessorsThreads();
    }
}
