using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Server;

/// <summary>
/// Module that pulls in the settings and configuration modules and maps the core server contracts
/// to their implementations.
/// </summary>
public class CoreServicesModule : ProductSubmodule
{
	public override void RegisterSubModules(IModuleRegistrator a, IEnvironment f)
	{
		a.AddModule<BaseSettings>();
		// The config storage (027): its own registrations first, so that the server's modules below may replace them.
		a.AddModule<global::Gardalor.ConfigStorageModule>();
		a.AddModule<LoggingSettings>();
		a.AddModule<CacheSettings>();
		a.AddModule<ConnectionSettings>();
		a.AddModule<SecuritySettings>();
		a.AddModule<TimeoutSettings>();
		a.AddModule<NetworkSettings>();
		a.AddModule<FrameSettings>();
		a.AddModule<ProviderSettings>();
		a.AddModule<ServerSettings2>();
		a.AddModule<CommonConfigModule<CommonConfig2>>();
		a.AddModule<StorageSettings>();
	}
	public override void RegisterServices(IServiceRegistrator a,
		IEnvironment f)
	{
		a.RegisterType<ConfigKey, ConfigValue>();
		a.RegisterType<HostKey, HikUpdateManager>();
		a.RegisterType<IServerUpdateInfoReader, HikUpdateManager>();
		a.RegisterType<RouteKey, ConfigSynchronizer>();
		a.RegisterType<ChannelAnalysersController, ChannelAnalyserManager>();
		a.RegisterType<ChannelAlias, ChannelAnalyserManager>();
		a.RegisterType<ServerStatesManager, ServerReservingValue>();
		// This maps one interface onto another interface rather than a concrete class, so
		// resolving IServerReserving depends on ILifecycleHost having its own registration.
		a.RegisterType<IServerReserving, ILifecycleHost>();
		// RealTimeChannelsManager is registered under both IRtChannelsProvider and
		// IRtChannelsController, and ChannelAnalyserManager likewise under two keys.
		a.RegisterType<IRtChannelsProvider, RealTimeChannelsManager>();
		a.RegisterType<IRtChannelsController, RealTimeChannelsManager>();
		a.RegisterType<ICommonConfigController, CommonConfig2>();
		a.RegisterType<ConfigControllerKey, ConfigControllerValue>();
		a.RegisterType<ChannelRegistry, WatchdogService>();
		a.RegisterType<IWatchdogService, WatchdogService>();
		a.RegisterType<UpdateKey, UpdateValue>();
		// The configuration as the plug-ins read it, for the server's own uses of the plug-ins' code (the plate export).
		a.RegisterType<IPluginsConfigReader, ServerPluginsConfigReader>();
	}
	public override void RegisterRequestProcessors(IRequestProcessorRegistrator a, IEnvironment f)
	{
		// The server's own processors: the one that receives pushed server update packets, and a
		// channel's live statistics (which the gateway asks for).
		a.RegisterProcessor<PushServerUpdatePacketRequestProcessor>();
		a.RegisterProcessor<ChannelStatisticsRequestProcessor>();
	}
}
