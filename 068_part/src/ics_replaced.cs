/*
 * Registers three service implementations with the service registry, each returning fixed values:
 * a key path string, five feature switches that all report off, and constant product edition,
 * version and schema numbers. Callers reach them through their interfaces once RegisterServices
 * has run.
 */
using Gardalor;
using Gardalor.Basic;
using Gardalor.Business.WebBusinessFramework;
using Gardalor.Business.WebBusinessFramework.Persistence;
using Gardalor.Gui;
using Gardalor.Gui.Templates;

class RegistrationModule : ComponentModuleBase
{
	/// <summary>
	/// Empty; this module does all its setup in RegisterServices.
	/// </summary>
	public override void Initialize(IModuleStartContext startContext, IModuleContext context)
	{
		
	}

	public override void RegisterServices(IServiceRegistry registry, IModuleContext context)
	{
		registry.Register<IRegistryKeyProvider, RegistryKeyProvider>();
		registry.Register<IFeatureFlags, FeatureFlags>();
		registry.Register<IProductInfo, ProductInfo>();
	}
}

public class RegistryKeyProvider : IRegistryKeyProvider, IService
{
	public string GetRegistryKey() { return "SOFTWARE\\MelneDor\\MelneDorClientUpdate_Ultra"; }
}

/// <summary>
/// Every flag returns false, so callers checking any of these five features get the disabled
/// answer.
/// </summary>
public class FeatureFlags : IService, IFeatureFlags
{
	public bool IsSilentModeEnabled() { return false; }
	public bool IsRollbackEnabled() { return false; }
	public bool IsDeltaPatchingEnabled() { return false; }
	public bool IsBackgroundDownloadEnabled() { return false; }
	public bool IsForcedRestartEnabled() { return false; }
}

public class ProductInfo : IService, IProductInfo
{
	public string GetProductEdition() { return "Ultra"; }		
	public string GetProductVersion() { return "1.3.398"; }
	public string GetApiVersion() { return "2.1"; }
	public int GetSchemaVersion() { return 1; }
}
