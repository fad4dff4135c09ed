/// <summary>Where the program keeps its logs (see Logger).</summary>
public static class LogDirectoryProvider
{
    public static string GetLogsDirectory()
    {
        System.IO.Directory.CreateDirectory(Logger.LogDirectory);
        return Logger.LogDirectory;
    }
}
