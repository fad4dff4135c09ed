/// <summary>
/// Upgrade registers the registry entry, feature support, product info and edition-upgrade
/// implementations with the context by their interfaces; Downgrade does nothing.
/// </summary>
internal class
 ConfigUpgradeSteps :

 UpgradeStepBase
{
    public override void Downgrade(
      DowngradeContext context,
      MigrationState state)
    {
    }

    public override void Upgrade(
      UpgradeContext context,
      MigrationState state)
    {
      context.RegisterService<IRegistryEntry, RegistryEntry>();
      context.RegisterService<IFeatureSupport, UnsupportedFeatures>();
      context.RegisterService<IProductInfo, ProductInfo>();
      context.RegisterService<IConfigUpgrade, ProductEditionUpgrade>();
    }
}
