/*
 * Top-level module: pulls in ClientBindingsModule and binds the installation type to a constant
 * Server value.
 */
using Gardalor.Server;

public class StartupModule : ModuleBase
{
	public override void RegisterCommonModules(CommonBindingBuilder a, BindingContext f)
	{
		a.AddModule<ClientBindingsModule>();
	}

	public override void RegisterConfigBindings(ConfigBindingBuilder a, BindingContext f)
	{
		a.BindConstant<IInstallationType>(new InstallationTypeValue(InstallationTypes.Server));
	}
}
