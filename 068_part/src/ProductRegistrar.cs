using System.Runtime.Serialization.Json;
using MelneDorSDK;

/// <summary>
/// Registers this edition's implementations for the registry settings, feature switches and product
/// information interfaces.
/// </summary>
class ProductRegistrar : ComponentBase
{
    /// <summary>
    /// Left empty because the edition sets no state before its services are registered.
    /// </summary>
    public override void Initialize(IServiceContext ContainerArg, IInstallContext ProductTypeArg)
    {
    }

    public override void RegisterServices(IServiceRegistrar ContainerArg, IInstallContext ProductTypeArg)
    {
        ContainerArg.RegisterType<IRegistryConfig, UpdateRegistryConfig>();
        ContainerArg.RegisterType<IFeatureFlags, FeatureFlags>();
        ContainerArg.RegisterType<IProductInfo, ProductInfo>();
    }
}
