/*
 * Supplies fixed configuration to a service container: the registrar binds three service types to
 * classes whose properties return constants, namely a registry key path, five feature switches set
 * to true, and version values.
 */
using Gardalor;

public class UpdateRegistryConfig : ClientExecute, Gardalor.IService
{
    /// <summary>
    /// The verbatim string keeps each backslash as a literal registry path separator.
    /// </summary>
    public string RegistryKeyPath => @"SOFTWARE\Callevel-Albetec\CallevelAlbetecClientUpdate";
}

class ServiceRegistrar : ProductSubmodule
{ 
    /// <summary>
    /// Adds no sub-modules: registration keeps no state of its own.
    /// </summary>
    public override void RegisterSubModules(IModuleRegistrator a, IEnvironment b)
    {
    }

	public override void RegisterServices(IServiceRegistrator a, IEnvironment b)
	{
        // Requests for ClientExecute resolve to UpdateRegistryConfig, which adds the registry key
        // path.
        a.RegisterType<ClientExecute, UpdateRegistryConfig>();
        a.RegisterType<IFeatureToggles, FeatureToggles>();
        a.RegisterType<IVersionInfo, VersionInfo>();
    }
}

public class FeatureToggles : Gardalor.IService, IFeatureToggles
{
    /// <summary>
    /// Each switch is get-only and initialised to true, so it cannot change after construction.
    /// </summary>
    public bool AllowBackgroundCheck { get; } = true;

    public bool AllowSelfRepair { get; } = true;

    public bool AllowDeltaDownload { get; } = true;

    public bool AllowAutoComplete { get; } = true;

    public bool AllowAutoRestart { get; } = true;

}

public class VersionInfo : Gardalor.IService, IVersionInfo
{
    public string ReleaseChannel { get; } = "";

    public string ProductVersion { get; } = "2.3.398";

    public string ProtocolVersion { get; } = "1.12";

    public int SchemaVersion { get; } = 1;

}
