/*
 * Declares the configurator's main module. It registers the sub-modules and binds service
 * interfaces to the implementations that ConfiguratorConstructor later resolves from the service
 * locator. The common config module is built around MainMenu.ConfiguratorCommonConfigReader, which
 * is the type ConfiguratorConstructor casts the common config reader to after a login.
 * IRtChannelsProvider is bound to ConfiguratorRtChannelProvider.
 */
using Gardalor.Config;
using Configurator.ActionForMotionDetector;
using Configurator.MainMenu;
using Gardalor;
using Gardalor.Config.ConfigProviding;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;
using Configurator.Bot;
using GUISDK.GuiEngine;

namespace Configurator
{
    /// <summary>
    /// Main app module
    /// </summary>
    internal class ConfiguratorModule : Module
    {
        public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IModuleEnvironment environment)
        {
            moduleRegistrator.RegisterModule<ActionForMotionDetectorModule>();
            moduleRegistrator.RegisterModule<ZoomCaptureModule>();
            moduleRegistrator.RegisterModule<ActionModule>();
            moduleRegistrator.RegisterModule<FloorAreaModule>();
            moduleRegistrator.RegisterModule<UserGroupsModule>();
            moduleRegistrator.RegisterModule<EmailModule>();
            moduleRegistrator.RegisterModule<GuiModule>();

            moduleRegistrator.RegisterModule<CommonConfigModule<MainMenu.ConfiguratorCommonConfigReader>>();

            moduleRegistrator.RegisterModule<MyBotModule>();
            moduleRegistrator.RegisterModule<ConstructParamModule>();
        }

        /// <summary>
        /// Method for service registration
        /// </summary>
        /// <param name="serviceRegistrator">Provides service registration method and access to environment</param>
        /// <param name="environment">Module environment</param>
        public override void RegisterServices(IServiceRegistrator serviceRegistrator, IModuleEnvironment environment)
        {
            // Поведение конфигуратора
            serviceRegistrator.RegisterService<IConfiguratorBehaviour, DefaultConfiguratorBehaviour>();

            serviceRegistrator.RegisterService<IOutputMonitorsInformService, OutputMonitorsInformService>();

            // RulesSoundNotifier is the only service here registered as a ready instance, created
            // at registration time. The other services are registered by type.
            serviceRegistrator.RegisterServiceInstance<IRulesSoundNotifier>(new RulesSoundNotifier());

            serviceRegistrator.RegisterService<IRtChannelsProvider, ConfiguratorRtChannelProvider>();

            serviceRegistrator.RegisterService<IClientConfigRootPathProvider, ClientConfigRootPathProvider>();

            serviceRegistrator.RegisterService<IWindowPresenter, WindowPresenter>();
        }
    }
}
