using System.Windows.Forms;
using System.IO.Compression;
using Gardalor;

/// <summary>
/// Module for the Ultra variant: binds its update settings into the host's update framework, so
/// each variant supplies its own module rather than branching on edition.
/// </summary>
class ServiceRegistrar : ModuleBase
{

    public override void Prepare(SetupContext a, ReportWriter p)
    {
    }

    public override void Register(RegistrationContext a, ReportWriter p)
    {
        a.RegisterService<IRegistryPathProvider, UpdateRegistryPathProvider>();
        a.RegisterService<IFeatureToggles, FeatureToggles>();
        a.RegisterService<IProductInfo, ProductInfo>();

    }
}

public class UpdateRegistryPathProvider : IRegistryPathProvider, IService
{
    /// <summary>
    /// Path is relative to a registry hive chosen by the caller; the edition suffix keeps Ultra's
    /// update data apart from other variants.
    /// </summary>
    public string RegistryKeyPath { get { return @"SOFTWARE\Callevel-Albetec\CallevelAlbetecClientUpdate_Ultra"; } }
}

public class FeatureToggles : IService, IFeatureToggles
{
    /// <summary>
    /// Every optional behaviour is fixed off.
    /// </summary>
    public bool IsOfflineMode { get { return false; } }
    public bool IsLegacyMode { get { return false; } }
    public bool IsSilentInstall { get { return false; } }
    public bool AddToConfig { get { return false; } }
    public bool IsDebugLogging { get { return false; } }
}

public class ProductInfo : IService, IProductInfo
{
    public string ProductEdition { get { return "Ultra"; } }
    public string ProductVersion { get { return "1.3.398"; } }
    public string ProtocolVersion { get { return "2.1"; } }
    /// <summary>
    /// Release channel is reported as a bare number.
    /// </summary>
    public int ReleaseChannel { get { return 1; } }
}
