/*
 * Pulls in the core services module as a submodule, then registers a single installation type
 * selector fixed to the remote workstation type.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Server;

public class ServerInstallationModule :
	ProductSubmodule
{
	public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
	{
		moduleRegistrator.AddModule<CoreServicesModule>();
	}
	
	public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
	{
		serviceRegistrator.RegisterInstance<InstallationTypeBase>(new InstallationTypeSelector(InstallationTypes.RemoteWorkstation));
	}
}
