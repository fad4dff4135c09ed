/*
 * Declares the program's module: the sub-modules it depends on and the two service bindings it
 * adds. These bindings supply the archive frames receiver fabric and intervals provider that
 * FenlaDexConstructor resolves.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.GUI;
using ArchivePlayer;

namespace FenlaDex
{
    class FenlaDexModule : ModuleDefinition
    {
        public override void RegisterSubModules(ModuleRegistrator moduleRegistrator, IRuntimeEnvironment environment)
        {
            moduleRegistrator.RegisterSubModule<ServerDataLoaderModule>();
            moduleRegistrator.RegisterSubModule<AvSessionClientModule>();
            moduleRegistrator.RegisterSubModule<ApiClientModule>();
            moduleRegistrator.RegisterSubModule<ApiServerModule>();
            moduleRegistrator.RegisterSubModule<CommonConfigModule<CommonConfigHolder>>();
            moduleRegistrator.RegisterSubModule<GuiModule>();
        }

        public override void RegisterServices(ServiceRegistrator serviceRegistrator, IRuntimeEnvironment environment)
        {
            // Frames come from the local archive fabric, and intervals come from
            // ForbiddenIntervalsProvider.
            serviceRegistrator.Register<IArchiveFramesReceiverFabric, LocalArchiveFramesReceiverFabric>();
            serviceRegistrator.Register<IArchiveIntervalsProvider, ForbiddenIntervalsProvider>();
        }
    }
}
