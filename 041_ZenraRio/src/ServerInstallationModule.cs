using Gardalor.ClientServer.ServerCommonLogic;
using Gardalor.Config;
using Gardalor.DeviceManagement;
using Gardalor.Server;

public class ServerInstallationModule :
	ModuleBase
{
	public override void RegisterDependencies(ComponentRegistry a, ModuleContext f)
	{
		// Core services are declared as a dependency so this module only adds the installation
		// type on top of them.
		a.RegisterModule<CoreServicesModule>();
	}
	
	public override void RegisterTypeMappings(TypeRegistry a, ModuleContext f)
	{
		// Binds a single selector instance fixed to RemoteWorkstation as the installation type.
		a.RegisterInstance<InstallationTypeBase>(new InstallationTypeSelector(InstallationTypes.RemoteWorkstation));
	}
}
