/*
 * Registers the server-settings submodule and one shared config reader in the service container,
 * where the app constructor later finds it.
 */
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using appHoster.AppHosting;
using CallevelGorizontSDK;
using ServerSettings.GUI;

namespace SolraRix
{
    internal class BelsaTiaModule : AppModule
    {
        public override void RegisterSubModules(AppModuleRegistrator moduleRegistrator, IEnvironment environment)
        {
            moduleRegistrator.RegisterAppModule<ServerSettingsController>();
        }

        public override void RegisterServices(AppServiceRegistrator serviceRegistrator, IEnvironment environment)
        {
            var singleServerConfigReader = new SingleServerConfigReader();
            // Registered as the interface type, because that is the key Construct uses to request
            // it.
            serviceRegistrator.RegisterInstanceOnceReleaser<ISingleServerConfigReader>(singleServerConfigReader);
        }
    }
}
