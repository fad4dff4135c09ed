/*
 * Binds this part's three implementations into the host; Configure leaves the container untouched.
 */
using Gardalor;
using ClientUpdate;

class ServiceRegistrationModule : ModuleBase {
    public override void Configure(ServiceContainer container, ModuleContext context) {
    }
    public override void RegisterComponents(ServiceHost host, ModuleContext context) {
        // UpdateRegistryLocator is registered under ServiceBase, not under an interface of its
        // own.
        host.Register<ServiceBase, UpdateRegistryLocator>();
        host.Register<IFeatureFlags, FeatureFlags>();
        host.Register<IClientVersionInfo, ClientVersionInfo>(); 
    }
}
