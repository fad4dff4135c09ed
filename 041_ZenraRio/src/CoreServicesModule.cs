using Gardalor;
using Gardalor.BaseDataTypes;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientInteraction;
using Gardalor.ClientServer.Common;
using Gardalor.ClientServer.Logging;
using Gardalor.ClientServer.ModelLogic.Chart;
using Gardalor.ClientServer.Reporting;
using Gardalor.ClientServer.SchedulingGardalor;
using Gardalor.ClientServer.ServerCommonLogic;
using Gardalor.ClientServer.ServerUpdate;
using Gardalor.Config;
using Gardalor.DeviceManagement;
using Gardalor.GlobalRequests;
using Gardalor.GlobalRequests2;
using Gardalor.GlobalRequests3;
using Gardalor.ModelLogic;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RemoteAccessServerInternal;
using Gardalor.Server;
using callevel.ClientServer;

/// <summary>
/// Module that pulls in the settings and configuration modules and maps the core server contracts
/// to their implementations.
/// </summary>
public class CoreServicesModule : ModuleBase
{
	public override void RegisterDependencies(ComponentRegistry a, ModuleContext f)
	{
		a.RegisterModule<BaseSettings>();
		a.RegisterModule<LoggingSettings>();
		a.RegisterModule<CacheSettings>();
		a.RegisterModule<ConnectionSettings>();
		a.RegisterModule<SecuritySettings>();
		a.RegisterModule<TimeoutSettings>();
		a.RegisterModule<NetworkSettings>();
		a.RegisterModule<FrameSettings>();
		a.RegisterModule<ProviderSettings>();
		a.RegisterModule<Gardalor.ConfigStorageModule>();
		a.RegisterModule<ServerSettings2>();
		a.RegisterModule<CommonConfigModule<CommonConfig2>>();
		a.RegisterModule<StorageSettings>();
	}
	public override void RegisterTypeMappings(TypeRegistry a,
		ModuleContext f)
	{
		a.RegisterType<ConfigKey, ConfigValue>();
		a.RegisterType<HostKey, ServerUpdateInfoReader>();
		a.RegisterType<IServerUpdateInfoReader, ServerUpdateInfoReader>();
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
		a.RegisterType<UpdateKey, UpdateValue>();
	}
	public override void RegisterProcessors(ProcessorRegistry a, ModuleContext f)
	{
		// Only one processor is registered here, the one that receives pushed server update
		// packets.
		a.RegisterProcessor<PushServerUpdatePacketRequestProcessor>();
	}
}
