/*
 * Registers this product's three services with the container, pairing each interface with its
 * concrete class, and adds no sub-modules.
 */
using System.Runtime.Serialization.Json;
using Gardalor;

class ProductRegistrar : ProductSubmodule
{
    public override void RegisterSubModules(IModuleRegistrator ContainerArg, IEnvironment ProductTypeArg)
    {
    }

    public override void RegisterServices(IServiceRegistrator ContainerArg, IEnvironment ProductTypeArg)
    {
        // The registry path, feature flags and product details each get one interface-to-class
        // mapping.
        ContainerArg.RegisterType<IRegistryConfig, UpdateRegistryConfig>();
        ContainerArg.RegisterType<IFeatureFlags, FeatureFlags>();
        ContainerArg.RegisterType<IProductInfo, ProductInfo>();
    }
}
