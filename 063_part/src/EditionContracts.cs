// The contracts of the standard edition's services, which ServiceRegistrar registers with the app host.

/// <summary>The registry key (under a hive that the reader chooses) of the client-update data.</summary>
public interface ClientExecute
{
    string RegistryKeyPath { get; }
}

/// <summary>The update features that the edition allows.</summary>
public interface IFeatureToggles
{
    bool AllowBackgroundCheck { get; }

    bool AllowSelfRepair { get; }

    bool AllowDeltaDownload { get; }

    bool AllowAutoComplete { get; }

    bool AllowAutoRestart { get; }
}

/// <summary>The edition's version, protocol and schema versions.</summary>
public interface IVersionInfo
{
    string ReleaseChannel { get; }

    string ProductVersion { get; }

    string ProtocolVersion { get; }

    int SchemaVersion { get; }
}
