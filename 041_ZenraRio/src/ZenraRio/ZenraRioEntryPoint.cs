/*
 * Registers ZenraRioModule as a singleton container configurator, then, while the container is
 * created, sets a fixed installation type provider built from the default value of
 * InstallationTypes.
 */
using System.Net.NetworkInformation;
using System.ServiceProcess;
using Gardalor;
using Gardalor.Server;
using CallevelGorizontSDK.Server.Infrastructure.ServerModuleCore;
using CallevelGorizontSDK.Server.Infrastructure.DviInfo;

namespace ZenraRio
{
    /// <summary>
    /// Entry point that loads ZenraRioModule and supplies the installation type it runs under.
    /// </summary>
    public class ZenraRioEntryPoint : ServerModuleCore
    {
        public override void Configure(IIocRegistrator registrator, IInfrastructureInfoProvider infrastructureInfoProvider)
        {
            registrator.BindSingleton<IIocContainerConfigurator, ZenraRioModule>();
        }
        public override void CustomCrestor(IIocContainerCreator iocContainerCreator, IInfrastructureInfoProvider infrastructureInfoProvider)
        {
            // The provider gets default(InstallationTypes), the type's default value, and is set
            // as an already-built instance.
            iocContainerCreator.SetInstance<IInstallationTypeProvider>(new InstallationTypeProvider(default(InstallationTypes)));
        }
    }
}
