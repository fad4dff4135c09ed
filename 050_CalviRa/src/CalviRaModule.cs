/*
 * Declares the player's plugin module. It pulls in the render, archive, image-utility,
 * init-parameter and GUI sub-modules, and maps the player's own service interfaces to their
 * implementations.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.ConfigAcquiring;
using Gardalor.GUI;

namespace CalviRa
{
	internal class CalviRaModule : PluginModule
	{
		public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
		{			
			moduleRegistrator.RegisterSubModule<RenderModule>();
			moduleRegistrator.RegisterSubModule<ArchiveModule>();
			moduleRegistrator.RegisterSubModule<ImageUtilsModule>();
			moduleRegistrator.RegisterSubModule<InitParamsProvidersModule>();
			moduleRegistrator.RegisterSubModule<GuiModule>();
		}

		public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
		{
			serviceRegistrator.RegisterService<McmArchiveFramesReceiverFabric, McmArchiveFramesReceiver>();
			serviceRegistrator.RegisterService<IArchiveIntervalsProvider, ForbiddenIntervalsProvider>();
			serviceRegistrator.RegisterService<IMcmFilesStorage, McmFilesStorage>();
			// Unlike the type mappings above, this reader is registered as one ready-made instance
			// built over an empty config holder, so every consumer gets that same object.
			serviceRegistrator.RegisterSingleton<IChannelsConfigReader>(new ChannelsConfigReader(CommonConfigHolder.EmptyConfigHolder));
		}
	}
}
