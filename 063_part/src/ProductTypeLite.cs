using Gardalor;
using Gardalor.UI;
using Common;
using Common.Repository;
using Common.Types;
using AlbetecSDKClient;

public class UpdateRegistryConfig : ClientExecute, Gardalor.IService
{
    public string RegistryKeyPath => @"SOFTWARE\Callevel-Albetec\CallevelAlbetecClientUpdate";
}

class ServiceRegistrar : ServiceRegistrarBase
{ 
    /// <summary>
    /// Unload releases nothing because registration keeps no state of its own.
    /// </summary>
    public override void Unload(UnloadContext a, OperationState b)
    {
    }

	public override void RegisterServices(ServiceContainer a, OperationState b)
	{
        // Each registration maps a service interface to the concrete type the container will
        // create for it, so changing these type pairs changes what the host receives when it
        // resolves the interface.
        a.Register<ClientExecute, UpdateRegistryConfig>();
        // The toggle values are fixed by get-only initializers, so every update feature is always
        // reported as enabled.
        a.Register<IFeatureToggles, FeatureToggles>();
        a.Register<IVersionInfo, VersionInfo>();
    }
}

public class FeatureToggles : Gardalor.IService, IFeatureToggles
{
    public bool AllowBackgroundCheck { get; } = true;

    public bool AllowSelfRepair { get; } = true;

    public bool AllowDeltaDownload { get; } = true;

    public bool AllowAutoComplete { get; } = true;

    public bool AllowAutoRestart { get; } = true;

}

public class VersionInfo : Gardalor.IService, IVersionInfo
{
    /// <summary>
    /// An empty channel string is returned as it stands.
    /// </summary>
    public string ReleaseChannel { get; } = "";

    public string ProductVersion { get; } = "2.3.398";

    public string ProtocolVersion { get; } = "1.12";

    public int SchemaVersion { get; } = 1;

}
