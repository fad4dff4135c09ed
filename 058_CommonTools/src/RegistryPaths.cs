/*
 * Builds registry key path strings by joining a hive-and-root prefix from the extension methods
 * with fixed sub paths and caller-given names. Most builders reject an argument that already
 * contains the brand name, compared case-insensitively, with InvalidOperationException. Only
 * strings are produced; no key is opened here.
 */
using System;
using CommonTools.RegistryKey;

public static class RegistryPaths
{
    /// <summary>
    /// _brandName serves both for the containment checks and as the prefix glued to app names,
    /// while _brandNameSpacer is the folder placed under the Software root.
    /// </summary>
    private const string _brandName = "SampleVendor";
    private const string _brandNameSpacer = "Sample-Vendor";

    private const string _subPathRun = @"Microsoft\Windows\CurrentVersion\Run";
    private const string _subPathUninstall = @"Microsoft\Windows\CurrentVersion\Uninstall";
    private const string _subPathServices = @"CurrentControlSet\Services";

    private const string _subPathPolicies = @"Microsoft\Windows\CurrentVersion\Policies";

    private const string _subPathWinlogon = @"Microsoft\Windows NT\CurrentVersion\Winlogon";
    
    /// <summary>
    /// Software\&lt;brand&gt;\AdditionalPath
    /// </summary>
    public static string GetCompanyKeyPath(string additionalPath = "",
        RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
    {
        // additionalPath is lowered before any empty check, so it must not be null; the default
        // empty string passes. Any casing of _brandName inside it throws.
        if (additionalPath.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.Software);

        // Only a non-empty additionalPath gets a leading separator, so with Default location the
        // default gives Software\{_brandNameSpacer} and "Tools" gives
        // Software\{_brandNameSpacer}\Tools.
        var pathTemp = !string.IsNullOrEmpty(additionalPath) ? $"\\{additionalPath}" : string.Empty;

        return $"{pathLocation}\\{_brandNameSpacer}{pathTemp}";

    }

    /// <summary>
    /// Location\&lt;brand&gt;\&lt;brand&gt;AppName
    /// </summary>
    public static string GetAppKeyPath(string brandAppName, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default, RegistryKeyLocationMode registryKeyLocationMode = RegistryKeyLocationMode.Software)
    {
        // Null or empty names are rejected first, so the lowercase call below never sees null.
        if (string.IsNullOrEmpty(brandAppName)) throw new ArgumentException("brandAppName");
        if (brandAppName.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");
        var pathLocation = registryKeyLocation.ToLocationPath(registryKeyLocationMode);
        // The brand constant is joined without a separator to the app name inside the spacer
        // folder, so "Agent" with Hklm gives HKLM\Software\{_brandNameSpacer}\{_brandName}Agent.
        // The mode parameter can move this layout under System.
        return $"{pathLocation}\\{_brandNameSpacer}\\{_brandName}{brandAppName}";
    }

    /// <summary>
    /// System\AdditionalPath
    /// </summary>
    public static string GetSystemCompanyKeyPath(string additionalPath,
        RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
    {
        if (additionalPath.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.System);

        var pathTemp = !string.IsNullOrEmpty(additionalPath) ? $"\\{additionalPath}" : string.Empty;

        // No brand folder is added here, so an empty additionalPath returns only the location,
        // such as "System" or "HKLM\System".
        return $"{pathLocation}{pathTemp}";
    }

    /// <summary>
    /// Software\(Microsoft)\Windows\CurrentVersion\Run
    /// </summary>
    public static string GetRunKeyPath(RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
        RegistryWowVersion registryWowVersion = RegistryWowVersion.X32)
    {
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.Software);
        var wowPrefix = registryWowVersion.ToWowPath();
        // The Wow segment already ends in a backslash, so X6432 with Hklm gives
        // HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run.
        return $"{pathLocation}\\{wowPrefix}{_subPathRun}";
    }

    /// <summary>
    /// Software\Microsoft\Windows\CurrentVersion\Uninstall
    /// </summary>
    public static string GetUninstallProgramPath(RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
        RegistryWowVersion registryWowVersion = RegistryWowVersion.X32)
    {
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.Software);
        var wowPrefix = registryWowVersion.ToWowPath();
        return $"{pathLocation}\\{wowPrefix}{_subPathUninstall}";
    }

    /// <summary>
    /// Software\(Microsoft)\Windows\CurrentVersion\Uninstall\&lt;brand&gt;Xxx
    /// </summary>
    public static string GetUninstallProgramPath(string brandAppName,
        RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default,
        RegistryWowVersion registryWowVersion = RegistryWowVersion.X32)
    {
        if (string.IsNullOrEmpty(brandAppName)) throw new ArgumentException("brandAppName");
        if (brandAppName.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");

        // Reuses the brandless overload for the prefix and Wow handling, then appends the
        // brand-prefixed app name as a child key.
        var pathLocation = GetUninstallProgramPath(registryKeyLocation, registryWowVersion);
        return $"{pathLocation}\\{_brandName}{brandAppName}";
    }

    /// <summary>
    /// System\CurrentControlSet\Services\&lt;brand&gt;Xxx
    /// </summary>
    public static string GetServiceAppKeyPath (string brandAppName, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
    {
        if (string.IsNullOrEmpty(brandAppName)) throw new ArgumentException("brandAppName");
        if (brandAppName.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");
        // The Services sub path sits under the System root.
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.System);

        // With Default location this yields System\CurrentControlSet\Services\{_brandName}
        // followed by the app name.
        return $"{pathLocation}\\{_subPathServices}\\{_brandName}{brandAppName}";
    }

    public static string GetPoliciesKeyPath (string additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
    {
        if (string.IsNullOrEmpty(additionalPath)) throw new ArgumentException("additionalPath");
        if (additionalPath.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.Software);
        // Policies keys sit under Software and need a non-empty child; no brand is inserted.
        return $"{pathLocation}\\{_subPathPolicies}\\{additionalPath}";
    }

    public static string GetWinlogonKeyPath (RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
    {
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.Software);
        // Takes no child path, so it runs no argument checks and returns the fixed Winlogon key
        // for the chosen hive.
        return $"{pathLocation}\\{_subPathWinlogon}";
    }

    public static string GetSubKeyPath(string additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
    {
        if (string.IsNullOrEmpty(additionalPath)) throw new ArgumentException("additionalPath");
        if (additionalPath.ToLowerInvariant().Contains(_brandName.ToLowerInvariant())) throw new InvalidOperationException("BrandName");
        var pathLocation = registryKeyLocation.ToLocationPath(RegistryKeyLocationMode.Software);

        // Places additionalPath directly under Software with no brand folder, so "Foo\Bar" with
        // Hkcu gives HKCU\Software\Foo\Bar.
        return $"{pathLocation}\\{additionalPath}";
    }
}
