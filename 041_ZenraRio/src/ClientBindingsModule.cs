/*
 * Gathers, through three override steps, the modules, the binding-to-implementation pairs and the
 * one request processor for a client setup; the ServerUpdate namespace supplies that processor.
 */
using Gardalor.ClientServer.ServerUpdate;

public class ClientBindingsModule : ModuleBase
{
	public override void RegisterCommonModules(CommonBindingBuilder a, BindingContext f)
	{
		a.AddModule<ConfigStorageBinding>();
		a.AddModule<ServerSettingsBinding>();
		a.AddModule<ChannelBinding>();
		a.AddModule<FrameProviderBinding>();
		a.AddModule<RealTimeBinding>();
		a.AddModule<CacheBinding>();
		a.AddModule<LoggingBinding>();
		a.AddModule<TransportBinding>();
		a.AddModule<ServerCoreBinding>();
		// The global:: prefix makes Gardalor resolve from the root namespace rather than as a
		// nested name.
		a.AddModule<global::Gardalor.ConfigStorageModule>();
		a.AddModule<CommonConfigBinding>();
		a.AddModule<global::Gardalor.Config.CommonConfigModule<CommonConfigController>>();
	}

	public override void RegisterConfigBindings(ConfigBindingBuilder a, BindingContext f)
	{
		a.Bind<ConfigKeyBinding, ConfigValueBinding>();
		// ServerListProvider backs both the list and status bindings; ChannelProvider and
		// RtChannelService likewise each back a provider and a controller binding below.
		a.Bind<ServerListBinding, ServerListProvider>();
		a.Bind<ServerStatusBinding, ServerListProvider>();
		a.Bind<ServerTimeBinding, ServerTimeProvider>();
		a.Bind<ChannelProviderBinding, ChannelProvider>();
		a.Bind<ChannelControllerBinding, ChannelProvider>();
		a.Bind<ReservingBinding, ServerReservingProvider>();
		a.Bind<global::Gardalor.Config.IServerReserving, ServerReservingService>();
		a.Bind<global::Gardalor.RealTimeFrameProviding.IRtChannelsProvider, RtChannelService>();
		a.Bind<global::Gardalor.RealTimeFrameProviding.IRtChannelsController, RtChannelService>();
		a.Bind<global::Gardalor.Config.ICommonConfigController, CommonConfigController>();
		a.Bind<InstallationBinding, InstallationService>();
	}

	public override void RegisterProcessors(ProcessorBindingBuilder a, BindingContext f)
	{
		// The only processor added, for push server-update packet requests.
		a.AddProcessor<PushServerUpdatePacketRequestProcessor>();
	}
}
