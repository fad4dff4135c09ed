/*
 * Configures the server in three separate overrides: one registers the core and config modules in
 * the listed order, one maps service contracts to implementation types, and one registers a single
 * request processor. The type ICommonConfigModuleType links two of these sections. It is the
 * generic argument of the CommonConfigModule registration, and it is also the target that
 * ICommonConfigController resolves to.
 */
using Gardalor;
using Gardalor.ClientServer.ServerUpdate;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class ServerModuleSetup : ModuleBase
{
    public override void RegisterCoreModules(IServiceRegistrar registrar, IRegistrationContext context)
    {
        registrar.RegisterModule<CoreModuleOne>();
        registrar.RegisterModule<CoreModuleTwo>();
        registrar.RegisterModule<CoreModuleThree>();
        registrar.RegisterModule<CoreModuleFour>();
        registrar.RegisterModule<CoreModuleFive>();
        registrar.RegisterModule<CoreModuleSix>();
        registrar.RegisterModule<CoreModuleSeven>();
        registrar.RegisterModule<CoreModuleEight>();
        registrar.RegisterModule<CoreModuleNine>();
        registrar.RegisterModule<ConfigStorageModule>();
        registrar.RegisterModule<CoreModuleTen>();
        registrar.RegisterModule<CommonConfigModule<ICommonConfigModuleType>>();
    }

    public override void RegisterServiceBindings(IInterfaceBinder binder, IRegistrationContext context)
    {
        binder.Bind<ServiceContractOne, ServiceImplementationOne>();
        binder.Bind<ServiceContractTwo, ServiceImplementationTwo>();
        // ServiceContractTwo and ServiceContractThree share ServiceImplementationTwo, so any
        // change to that class affects both contracts.
        binder.Bind<ServiceContractThree, ServiceImplementationTwo>();
        binder.Bind<ServiceContractFour, ServiceImplementationFour>();

        binder.Bind<ServiceContractFive, ServiceImplementationFive>();
        // ServiceImplementationFive likewise backs two contracts.
        binder.Bind<ServiceContractSix, ServiceImplementationFive>();
        binder.Bind<ServiceContractSeven, ServiceImplementationSeven>();

        binder.Bind<IServerReserving, IServerReservingBinding>();
        // The provider and controller contracts both resolve to IRealTimeChannelsBinding.
        binder.Bind<IRtChannelsProvider, IRealTimeChannelsBinding>();
        binder.Bind<IRtChannelsController, IRealTimeChannelsBinding>();
        binder.Bind<ICommonConfigController, ICommonConfigModuleType>();
        binder.Bind<ServiceContractEight, ServiceImplementationEight>();
    }

    public override void RegisterRequestProcessors(IRequestProcessorRegistrar processors, IRegistrationContext context)
    {
        // PushServerUpdatePacketRequestProcessor is the only processor this setup adds.
        processors.RegisterProcessor<PushServerUpdatePacketRequestProcessor>();
    }
}
