/// <summary>
/// Registers the registry key, update flag and product info services with the container as the
/// module starts, pairing each interface with its class; stopping does nothing.
/// </summary>
internal class ModuleBootstrap : ModuleBase
{
	public override void OnStop(StopContext stopContext, RunContext runContext)
	{
	}

	public override void OnStart(ServiceContainer container, RunContext runContext)
	{
		container.Register<IRegistryKeyProvider, RegistryKeyProvider>();
		container.Register<IUpdateFlags, UpdateFlags>();
		container.Register<IProductInfo, ProductInfo>();
	}
}
