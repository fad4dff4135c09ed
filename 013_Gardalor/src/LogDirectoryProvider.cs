/// <summary>Where the program keeps its logs (see Logger).</summary>
public static class LogDirectoryProvider
{
    public static string GetLogsDirectory()
    {
        System.IO.Directory.CreateDirectory(Logger.LogDirectory);
        return Logger.LogDirectory;
    }

    /// <summary>The licence file of the server (beside the program); the server's licence check reads it.</summary>
    public static string GetLicenseClientFilePath()
    {
        return System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "License.lic");
    }
}
