/*
 * Declares two installation modules that share the AbstractInstallationModule base. The
 * installation module's module-builder overload registers the server module, which in turn
 * registers twelve further modules, maps interfaces to implementation types and adds one request
 * processor. Each class overrides Register overloads: one takes an IModuleBuilder for nested
 * modules, the other an IMappingBuilder for type mappings. No override reads its
 * IRegistrationContext argument.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Server;

public class ServerRegistrationModule : AbstractInstallationModule
{
    public override void Register(IModuleBuilder registration, IRegistrationContext guide)
    {
        registration.Register<SrvConfigStorageModule>();
        registration.Register<AubxMetaServiceProvider>();
        registration.Register<LocalizationWriter>();
        registration.Register<SelectZoneButton>();
        registration.Register<WaitAlarmButton>();
        registration.Register<MapService>();
        registration.Register<ProjectLicenseChecker>();
        registration.Register<ServerSessionModule>();
        registration.Register<ServerEventsModule>();
        registration.Register<ConfigStorageModule>();
        registration.Register<ServerUpdatesModule>();
        registration.Register<CommonConfigModule<Config>>();
    }

    public override void Register(IMappingBuilder builder, IRegistrationContext guide)
    {
        builder.Bind<IServerStateProvider, ServerStateProvider>();
        // AlarmController is the target of two interfaces here, a provider and a controller. The
        // user and real-time channel bindings below follow the same pairing.
        builder.Bind<IAlarmProvider, AlarmController>();
        builder.Bind<IAlarmController, AlarmController>();
        builder.Bind<IMapProvider, MapProvider>();
        builder.Bind<IUserProvider, UserController>();
        builder.Bind<IUserController, UserController>();
        builder.Bind<ILicenseProvider, LicenseProvider>();

        builder.Bind<IServerReserving, ServerReserving>();

        builder.Bind<IRtChannelsProvider, RtChannelsController>();
        builder.Bind<IRtChannelsController, RtChannelsController>();

        // Config is also the type argument of the CommonConfigModule registered above.
        builder.Bind<ICommonConfigController, Config>();

        builder.Bind<SrvConfigStorage, ConfigStorage>();
    }

    public override void RegisterProcessors(IProcessorBuilder builder, IRegistrationContext guide)
    {
        builder.Execute<Gardalor.ClientServer.ServerUpdate.PushServerUpdatePacketRequestProcessor>();
    }
}

public class InstallationRegistrationModule : AbstractInstallationModule
{
    public override void Register(IModuleBuilder registration, IRegistrationContext guide)
    {
        registration.Register<ServerRegistrationModule>();
    }

    public override void Register(IMappingBuilder builder, IRegistrationContext guide)
    {
        // Passes InstallationTypes.Undefined, wrapped in an InstallationTypeOption, to OfType for
        // Roles.
        builder.OfType<Roles>(new InstallationTypeOption(InstallationTypes.Undefined));
    }
}
