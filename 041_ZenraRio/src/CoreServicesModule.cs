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
	public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
	{
		moduleRegistrator.AddModule<BaseSettings>();
		// The config storage (027): its own registrations first, so that the server's modules below may replace them.
		moduleRegistrator.AddModule<global::Gardalor.ConfigStorageModule>();
		moduleRegistrator.AddModule<LoggingSettings>();
		moduleRegistrator.AddModule<CacheSettings>();
		moduleRegistrator.AddModule<ConnectionSettings>();
		moduleRegistrator.AddModule<SecuritySettings>();
		moduleRegistrator.AddModule<TimeoutSettings>();
		moduleRegistrator.AddModule<NetworkSettings>();
		moduleRegistrator.AddModule<FrameSettings>();
		moduleRegistrator.AddModule<ProviderSettings>();
		moduleRegistrator.AddModule<ServerSettings2>();
		moduleRegistrator.AddModule<CommonConfigModule<CommonConfig2>>();
		moduleRegistrator.AddModule<StorageSettings>();
	}
	public override void RegisterServices(IServiceRegistrator serviceRegistrator,
		IEnvironment environment)
	{
		serviceRegistrator.RegisterType<ConfigKey, ConfigValue>();
		serviceRegistrator.RegisterType<HostKey, HikUpdateManager>();
		serviceRegistrator.RegisterType<IServerUpdateInfoReader, HikUpdateManager>();
		serviceRegistrator.RegisterType<RouteKey, ConfigSynchronizer>();
		serviceRegistrator.RegisterType<ChannelAnalysersController, ChannelAnalyserManager>();
		serviceRegistrator.RegisterType<ChannelAlias, ChannelAnalyserManager>();
		serviceRegistrator.RegisterType<ServerStatesManager, ServerReservingValue>();
		// This maps one interface onto another interface rather than a concrete class, so
		// resolving IServerReserving depends on ILifecycleHost having its own registration.
		serviceRegistrator.RegisterType<IServerReserving, ILifecycleHost>();
		// RealTimeChannelsManager is registered under both IRtChannelsProvider and
		// IRtChannelsController, and ChannelAnalyserManager likewise under two keys.
		serviceRegistrator.RegisterType<IRtChannelsProvider, RealTimeChannelsManager>();
		serviceRegistrator.RegisterType<IRtChannelsController, RealTimeChannelsManager>();
		serviceRegistrator.RegisterType<ICommonConfigController, CommonConfig2>();
		serviceRegistrator.RegisterType<ConfigControllerKey, ConfigControllerValue>();
		serviceRegistrator.RegisterType<ChannelRegistry, WatchdogService>();
		serviceRegistrator.RegisterType<IWatchdogService, WatchdogService>();
		serviceRegistrator.RegisterType<UpdateKey, UpdateValue>();
		// The configuration as the plug-ins read it, for the server's own uses of the plug-ins' code (the plate export).
		serviceRegistrator.RegisterType<IPluginsConfigReader, ServerPluginsConfigReader>();
	}
	public override void RegisterRequestProcessors(IRequestProcessorRegistrator requestProcessorRegistrator, IEnvironment environment)
	{
		// The server's own processors: the one that receives pushed server update packets, and a
		// channel's live statistics (which the gateway asks for).
		requestProcessorRegistrator.RegisterProcessor<PushServerUpdatePacketRequestProcessor>();
		requestProcessorRegistrator.RegisterProcessor<ChannelStatisticsRequestProcessor>();
	}
}
