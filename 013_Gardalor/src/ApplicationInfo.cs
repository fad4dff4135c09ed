using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

/// <summary>Facts about the running program: its version and the update settings it was installed with.</summary>
public static class ApplicationInfo
{
    public static ClientInfo GetVersionInfo()
    {
        return new ClientInfo(Assembly.GetEntryAssembly() ?? typeof(ApplicationInfo).Assembly);
    }
}

/// <summary>
/// The version of a program (from its assembly) and, from the program's appSettings, the update server, the
/// service path and the label of the default parameter set (empty when not set).
/// </summary>
public class ClientInfo
{
    private readonly Assembly _assembly;

    public ClientInfo(Assembly assembly)
    {
        _assembly = assembly;
    }

    /// <summary>Major.minor.build.revision of the program.</summary>
    public string GetFullVersion()
    {
        return _assembly.GetName().Version.ToString();
    }

    /// <summary>The version as the product names it (its informational version, else the full version).</summary>
    public string GetVersionString()
    {
        var attribute = (AssemblyInformationalVersionAttribute)Attribute.GetCustomAttribute(_assembly, typeof(AssemblyInformationalVersionAttribute));
        return attribute != null ? attribute.InformationalVersion : GetFullVersion();
    }

    public string GetFirmwareVersion()
    {
        return GetVersionString();
    }

    public string GetUpdateServer()
    {
        return Setting("UpdateServer");
    }

    public string GetServiceGardalorPath()
    {
        return Setting("ServicePath");
    }

    public string GetDefaultParamSetLabel()
    {
        return Setting("DefaultParamSetLabel");
    }

    private static string Setting(string name)
    {
        return ConfigurationManager.AppSettings[name] ?? string.Empty;
    }
}
