/*
 * Registers ServerModuleSetup as the setup module and fixes the installation type to Full through
 * a bound selector.
 */
using Gardalor.Server;

public class InstallationTypeSetup : ModuleBase
{
    public override void RegisterSetupModule(IServiceRegistrar registrar, IRegistrationContext context)
    {
        registrar.RegisterModule<ServerModuleSetup>();
    }

    public override void ApplyInstallationType(IInterfaceBinder binder, IRegistrationContext context)
    {
        // Binds an already constructed instance, not a type mapping.
        binder.BindInstance<IInstallationTypeSetting>(new InstallationTypeSelector(InstallationTypes.Full));
    }
}
