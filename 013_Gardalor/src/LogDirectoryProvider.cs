/// <summary>Where the program keeps its logs (see Logger).</summary>
public static class LogDirectoryProvider
{
    public static string GetLogsDirectory()
    {
        System.IO.Directory.CreateDirectory(Logger.LogDirectory);
        return Logger.LogDirectory;
    }

    /// <summary>The file of the server's archive settings (ArchiveConfig), in Config beside the program.</summary>
    public static string GetConfigFileName()
    {
        return System.IO.Path.Combine(Gardalor.Util.DirUtils.GetBaseDirectory(), "Config", "ArchiveConfig.xml");
    }

    /// <summary>The licence file of the server (beside the program); the server's licence check reads it.</summary>
    public static string GetLicenseClientFilePath()
    {
        return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "License.lic");
    }
}
