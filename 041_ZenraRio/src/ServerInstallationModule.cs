using Gardalor;
using Gardalor.Config;
using Gardalor.Server;

public class ServerInstallationModule :
	ProductSubmodule
{
	public override void RegisterSubModules(IModuleRegistrator a, IEnvironment f)
	{
		// Core services are declared as a dependency so this module only adds the installation
		// type on top of them.
		a.AddModule<CoreServicesModule>();
	}
	
	public override void RegisterServices(IServiceRegistrator a, IEnvironment f)
	{
		// Binds a single selector instance fixed to RemoteWorkstation as the installation type.
		a.RegisterInstance<InstallationTypeBase>(new InstallationTypeSelector(InstallationTypes.RemoteWorkstation));
	}
}
