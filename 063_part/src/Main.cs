/// <summary>
/// Supplies fixed update settings, feature flags and version values, and the binding module maps
/// each interface to its provider class so callers resolve them by interface. Every provider
/// returns constants, so results never vary between calls.
/// </summary>
public class UpdateSettingsProvider : IUpdateSettings, Gardalor.IService
{
	[System.Runtime.CompilerServices.SpecialName]
	public string GetRegistryKeyPath()
	{
		// Backslashes are doubled because this is a regular C# string literal, so the returned
		// path has single-backslash separators.
		return "SOFTWARE\\MelneDor\\MelneDorClientUpdate";
	}
}

internal class UpdateBindingModule : BindingModuleBase
{
	/// <summary>
	/// Leaves the context untouched; nothing bound in RegisterBindings is removed here.
	/// </summary>
	public override void UnregisterBindings(IBindingContext context, ILoadContext loadContext)
	{
	}

	public override void RegisterBindings(IBindingBuilder builder, ILoadContext loadContext)
	{
		// Each Bind pairs an interface with its implementing class.
		builder.Bind<IUpdateSettings, UpdateSettingsProvider>();
		builder.Bind<IFeatureFlags, FeatureFlags>();
		builder.Bind<IVersionInfo, VersionInfoProvider>();
	}
}

public class FeatureFlags : Gardalor.IService, IFeatureFlags
{
	[System.Runtime.CompilerServices.SpecialName]
	public bool AllowAutoUpdate()
	{
		// Every flag below also returns true, so any check against them always passes.
		return true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool AllowSilentInstall()
	{
		return true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool AllowRollback()
	{
		return true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool AllowManualUpdate()
	{
		return true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool AllowTelemetry()
	{
		return true;
	}
}

public class VersionInfoProvider : Gardalor.IService, IVersionInfo
{
	[System.Runtime.CompilerServices.SpecialName]
	public string GetPrefix()
	{
		return "";
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string GetVersion()
	{
		return "2.3.398";
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string GetProtocolVersion()
	{
		return "1.12";
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int GetSchemaVersion()
	{
		// Only the schema version is an integer; the other version values are strings.
		return 1;
	}
}
