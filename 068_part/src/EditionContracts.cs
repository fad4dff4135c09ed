// The contracts of the Ultra edition's services, which ProductRegistrar registers with the app host.

/// <summary>The registry key (under a hive that the reader chooses) of the client-update data.</summary>
public interface IRegistryConfig
{
    string RegistryKeyPath { get; }
}

/// <summary>The update features that the edition switches on.</summary>
public interface IFeatureFlags
{
    bool IsLegacyModeEnabled { get; }

    bool IsSilentInstall { get; }

    bool IsRebootRequired { get; }

    bool IsUpdateCheckDisabled { get; }

    bool IsOfflineMode { get; }
}

/// <summary>The edition's name, version, compatible version and revision.</summary>
public interface IProductInfo
{
    string ProductEdition { get; }

    string ProductVersion { get; }

    string CompatibleVersion { get; }

    int Revision { get; }
}
