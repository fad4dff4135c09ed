using System;
using System.IO;

/// <summary>
/// The main server's folders and files (041_ZenraRio): its configuration folder beside the program (Config, as the
/// server's config store keeps it), the files that its backups save, its markers, and the machine's data folder.
/// </summary>
public static partial class AppPaths
{
    /// <summary>The number of the server instance (several servers on one machine), -1 for the only one.</summary>
    public static int InstanceNumber { get; private set; } = -1;

    public static void SetInstanceNumber(int number) => InstanceNumber = number;

    public static string GetExecutingDirectory() => GetAppDirectory();

    /// <summary>The server's configuration folder (Config beside the program).</summary>
    public static string GetConfigFolder() => Path.Combine(GetAppDirectory(), "Config");

    /// <summary>The files of the server's configuration that its backups save.</summary>
    public static string GetConfigFolder1() => Path.Combine(GetConfigFolder(), "CommonConfig.cfg");

    public static string GetConfigFolder2() => Path.Combine(GetConfigFolder(), "ServerId.cfg");

    public static string GetConfigFolder3() => Path.Combine(GetConfigFolder(), "ServerSettings.cfg");

    /// <summary>The archive's manual replication switch.</summary>
    public static string GetConfigFolder4() => Path.Combine(GetConfigFolder(), "ReplicationConfig.cfg");

    /// <summary>The marker of the migration of the legacy data folder.</summary>
    public static string GetConfigFolder5() => Path.Combine(GetConfigFolder(), "Migrated.flag");

    /// <summary>The licence file.</summary>
    public static string GetConfigFolder6() => LogDirectoryProvider.GetLicenseClientFilePath();

    public static string GetConfigFolder7() => Path.Combine(GetConfigFolder(), "ServerStates.cfg");

    public static string GetConfigFolder8() => Path.Combine(GetConfigFolder(), "Watchdog.cfg");

    public static string ConfigPath => GetConfigFolder1();

    /// <summary>The machine's data folder of the product.</summary>
    public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizontConfig");

    /// <summary>The data folder of earlier versions, migrated into the configuration folder.</summary>
    public static string LegacyDataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizont");

    /// <summary>Where the server's configuration backups go on the machine.</summary>
    public static string GetDefaultRootFolder() => Path.Combine(DataFolder, "Backups");

    /// <summary>Its presence turns the server's UPnP off.</summary>
    public static string MarkerFilePath => Path.Combine(GetConfigFolder(), "NoUpnp.flag");

    /// <summary>Present while the server runs; found at a start, it tells of a crash.</summary>
    public static string RunningMarkerPath => Path.Combine(GetConfigFolder(), "Running.flag");

    public static string CrashCounterPath => Path.Combine(GetConfigFolder(), "CrashCounter.txt");

    /// <summary>The folder of the update's backups.</summary>
    public static string GetUpdateBackupFolder() => Path.Combine(GetAppDirectory(), "Backup");

    /// <summary>The file that names the server's Windows service.</summary>
    public static string ServiceNameFilePath => Path.Combine(GetAppDirectory(), "ServiceName.txt");
}
