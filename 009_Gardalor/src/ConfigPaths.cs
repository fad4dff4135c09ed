using System.IO;
using Gardalor.Util;

/// <summary>Where a server keeps what it knows of itself: Config beside the program.</summary>
internal static class ConfigPaths
{
    public static string GetConfigDirectory()
    {
        return Path.Combine(DirUtils.GetBaseDirectory(), "Config");
    }

    /// <summary>The configuration of the system, as this server last received it.</summary>
    public static string GetCommonConfigPath()
    {
        return Path.Combine(GetConfigDirectory(), "CommonConfig.cfg");
    }

    public static string GetServerIdPath()
    {
        return Path.Combine(GetConfigDirectory(), "ServerId.cfg");
    }

    /// <summary>The images of the system's plans that the configurator saved on this server, a file per image id.</summary>
    public static string GetPlansImagesDirectory()
    {
        return Path.Combine(GetConfigDirectory(), "Plans");
    }

    public static string GetServerSettingsPath()
    {
        return Path.Combine(GetConfigDirectory(), "ServerSettings.cfg");
    }
}
