/*
 * Holds two startup routines. FileMigrator brings a fixed list of named files, and then one legacy
 * subfolder, from the legacy data folder into the config folder. Each named file is copied only
 * when absent at the destination, and the old copy is removed once the destination has it. The
 * subfolder is moved file by file unless the path from GetMarkerFilePath already exists, and
 * removed once no files remain. SingleInstanceGuard either puts the instance number into the
 * console title or, when no usable number is given, ends the process if more than one process
 * matches the app title.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Переносит файлы из старой папки данных в папку конфигурации.
/// </summary>
internal class FileMigrator
{
    // Перенести файлы из списка, затем содержимое старой папки
    public static void Migrate()
    {
        // For each name, the copy runs before the delete, so the delete sees a file that was just
        // copied.
        foreach (string fileName in GetFileNames())
        {
            string oldPath = CombinePaths(AppPaths.LegacyDataFolder, fileName);
            string newPath = CombinePaths(GetSourceRoot(), fileName);
            // Never overwrites: an existing file in the config folder wins over the legacy one.
            CopyIfMissing(oldPath, newPath, s_Logger);
            // Runs even if the copy failed or was skipped, and removes the old file whenever the
            // new path exists, whether it came from this run or an earlier one.
            DeleteIfMigrated(oldPath, newPath);
        }
        MigrateLegacyFolder();
    }

    /// <summary>Перенести содержимое старой папки, если файла-метки ещё нет, и удалить её.</summary>
    private static void MigrateLegacyFolder()
    {
        // When the marker path exists, the legacy subfolder is left as it is.
        if (!FileExists(GetMarkerFilePath()))
        {
            string legacyFolder = CombinePaths(AppPaths.LegacyDataFolder, Module.v<string>(963225242u));
            // Path.Combine with one element returns that element, so the target is the config
            // folder itself.
            string targetFolder = CombineAll(new string[] { GetSourceRoot() });
            // Building DirectoryInfo does not touch the disk, so doing it before the existence
            // check is harmless.
            DirectoryInfo source = GetDirectoryInfo(legacyFolder);
            DirectoryInfo target = GetDirectoryInfo(targetFolder);
            if (DirectoryExists(legacyFolder))
            {
                try
                {
                    MoveDirectoryContents(source, target);
                    // The recursive delete runs after the move loop, and only when no files remain,
                    // so files that failed to move stay in the old folder.
                    if (source.GetFiles("*", SearchOption.AllDirectories).Length == 0)
                        DeleteDirectory(legacyFolder, true);
                }
                catch (Exception ex)
                {
                    // Moving and deleting stop at the first exception that reaches here; it is
                    // logged with the legacy folder's path.
                    ReportError(ex, Concatenate(FormatText(Module.v<string>(2769929639u), Module.u<string>(1806724062u)), FormatText(Module.w<string>(2587161418u), legacyFolder)));
                }
            }
        }
    }

    /// <summary>
    /// Recursively moves files from source into target, creating target and each subfolder on the
    /// way; folders themselves are not moved, and the caller deletes them.
    /// </summary>
    private static void MoveDirectoryContents(DirectoryInfo source, DirectoryInfo target)
    {
        if (!DirectoryExists(GetFullName(target)))
            CreateDirectory(GetFullName(target));

        foreach (FileInfo file in GetFiles(source))
        {
            try
            {
                // FileInfo.MoveTo without an overwrite flag throws when the target file already
                // exists, so such a file is logged and stays in the old folder.
                MoveFile(file, CombinePaths(ToText(target), GetName(file)));
            }
            catch (Exception ex)
            {
                LogException(s_Logger, ex, ConcatThree(FormatText(Module.u<string>(2995539216u), Module.y<string>(3226094138u)), FormatText(Module.w<string>(1995786302u), GetFullName(file)), FormatText(Module.y<string>(2633220682u), target)));
            }
        }

        foreach (DirectoryInfo subDir in GetDirectories(source))
        {
            DirectoryInfo targetSubDir = CreateSubdirectory(target, GetName(subDir));
            MoveDirectoryContents(subDir, targetSubDir);
        }
    }

    /// <summary>
    /// A new list is built on each call; Migrate walks it once.
    /// </summary>
    private static List<string> GetFileNames()
    {
        return new List<string>
        {
            Module.z<string>(1723116841u),
            Module.u<string>(3245554571u),
            Module.u<string>(599695749u),
            Module.z<string>(3500400519u),
            Module.z<string>(2324280719u),
            Module.y<string>(2439991091u),
            Module.u<string>(3437619377u),
            Module.y<string>(505928594u),
            Module.v<string>(2130106119u),
            Module.u<string>(394386655u),
            Module.z<string>(872067094u),
        };
    }

    /// <summary>Скопировать файл в новое место, если он есть в старом и ещё нет в новом.</summary>
    private static void CopyIfMissing(string oldPath, string newPath, Gardalor.IMcLogger logger)
    {
        try
        {
            // Returns when the old path is missing or the new one already exists, so repeated runs
            // do nothing for files already migrated.
            if (!PathExists(oldPath) || PathExists(newPath))
                return;
            // The message is formatted with both paths before the copy, so the log shows the
            // attempt even if the copy then throws.
            LogInfo(logger, FormatLogMessage(Module.v<string>(164754316u), oldPath, newPath));
            CopyFile(oldPath, newPath);
        }
        catch (Exception ex)
        {
            LogException(logger, ex, ConcatThree(FormatText(Module.z<string>(107179040u), Module.z<string>(1474950814u)), FormatText(Module.z<string>(2790306676u), oldPath), FormatText(Module.w<string>(2146129316u), newPath)));
        }
    }

    /// <summary>Удалить старый файл, если в новом месте он уже есть.</summary>
    private static void DeleteIfMigrated(string oldPath, string newPath)
    {
        try
        {
            // If the new path does not exist, the old file is kept, so a failed copy never loses
            // data.
            if (!PathExists(newPath))
                return;
            // This calls the one-argument DeleteDirectory helper, which forwards to
            // FileOps.DeleteFile.
            DeleteDirectory(oldPath);
        }
        catch (Exception ex)
        {
            ReportError(ex, Concatenate(FormatText(Module.u<string>(2995539216u), Module.y<string>(3226094138u)), FormatText(Module.v<string>(3292840735u), oldPath)));
        }
    }

    // ─── static-хелперы ───────────────────────────────────────────
    private static readonly Gardalor.IMcLogger s_Logger = CreateLogger(Module.u<string>(1583201809u));
    internal static string CombinePaths(string first, string second) => System.IO.Path.Combine(first, second);
    internal static string GetSourceRoot() => AppPaths.GetConfigFolder();
    /// <summary>
    /// The marker path comes from AppPaths.GetConfigFolder5.
    /// </summary>
    internal static string GetMarkerFilePath() => AppPaths.GetConfigFolder5();
    internal static bool FileExists(string path) => System.IO.File.Exists(path);
    internal static string CombineAll(string[] parts) => System.IO.Path.Combine(parts);
    internal static DirectoryInfo GetDirectoryInfo(string path) => new DirectoryInfo(path);
    internal static bool DirectoryExists(string path) => System.IO.Directory.Exists(path);
    internal static void DeleteDirectory(string path, bool recursive) => System.IO.Directory.Delete(path, recursive);
    internal static string FormatText(string format, object arg) => string.Format(format, arg);
    internal static string Concatenate(string first, string second) => first + second;
    internal static void ReportError(Exception ex, string message) => ErrorLog.LogException(ex, message);
    internal static string GetFullName(FileSystemInfo info) => info.FullName;
    internal static DirectoryInfo CreateDirectory(string path) => System.IO.Directory.CreateDirectory(path);
    internal static FileInfo[] GetFiles(DirectoryInfo dir) => dir.GetFiles();
    internal static string ToText(object value) => value.ToString();
    internal static string GetName(FileSystemInfo info) => info.Name;
    internal static void MoveFile(FileInfo file, string target) => file.MoveTo(target);
    internal static string ConcatThree(string first, string second, string third) => first + second + third;
    internal static void LogException(Gardalor.IMcLogger logger, Exception ex, string message) => logger.LogException(ex, message);
    internal static DirectoryInfo[] GetDirectories(DirectoryInfo dir) => dir.GetDirectories();
    internal static DirectoryInfo CreateSubdirectory(DirectoryInfo dir, string name) => dir.CreateSubdirectory(name);
    internal static bool PathExists(string path) => FileOps.IsValidPath(path);
    internal static string FormatLogMessage(string format, object first, object second) => string.Format(format, first, second);
    internal static void LogInfo(Gardalor.IMcLogger logger, string message) => logger.LogInfo(message);
    internal static bool CopyFile(string source, string target) => FileOps.CopyFile(source, target);
    internal static bool DeleteDirectory(string path) => FileOps.DeleteFile(path);
    internal static Gardalor.IMcLogger CreateLogger(string name) => ErrorLog.GetLogger(name);
}

/// <summary>
/// Задаёт заголовок консоли с номером экземпляра, а без номера завершает
/// процесс, если уже запущен другой экземпляр с тем же именем.
/// </summary>
internal class SingleInstanceGuard
{
    private readonly ProcessLister m_ProcessLister;
    private readonly int m_InstanceNumber;
    private readonly Gardalor.IMcLogger m_Logger;

    public SingleInstanceGuard(
        ProcessLister processLister,
        int instanceNumber,
        Gardalor.IMcLogger logger)
    {
        m_ProcessLister = processLister;
        m_InstanceNumber = instanceNumber;
        m_Logger = logger;
    }

    public void Run()
    {
        // A negative number, or IsReady returning false, leads to the duplicate-process check
        // instead of the title update.
        if (m_InstanceNumber < 0 || !IsReady())
        {
            ExitIfAlreadyRunning();
            return;
        }

        // The instance number is passed to AppPaths before the title is set.
        SetInstanceNumber(m_InstanceNumber);
        UpdateTitle();
    }

    private void UpdateTitle()
    {
        // The title is built from a format string, the app title, and the instance number.
        string a_title = FormatTitle(
            Module.w<string>(2086147676u),
            GetAppTitle(),
            (object)m_InstanceNumber
        );
        // A failure setting the console title is logged and not passed on, so startup goes on.
        try
        {
            SetConsoleTitle(a_title);
        }
        catch (Exception ex)
        {
            LogException(m_Logger, ex, FormatText(Module.v<string>(3731194232u), a_title));
        }
    }

    private void ExitIfAlreadyRunning()
    {
        // Processes are matched by the app title through a ProcessNameFilter.
        Process[] processes = m_ProcessLister.GetProcesses(new ProcessNameFilter(GetAppTitle()));
        // The process exits only when more than one process matches; a null result or a single
        // match lets it keep running.
        if (processes != null && processes.Length > 1)
        {
            m_Logger.LogInfo(Module.z<string>(3494683268u));
            // Exits with code 0, so the early stop is reported as a normal exit.
            ExitService.Exit(0);
        }
    }

    // ─── static-хелперы ───────────────────────────────────────────
    internal static bool IsReady() => AppInfo.IsReady();
    internal static void SetInstanceNumber(int number) => AppPaths.SetInstanceNumber(number);
    internal static string GetAppTitle() => AppInfo.GetAppTitle();
    internal static string FormatTitle(string format, object first, object second) => string.Format(format, first, second);
    internal static void SetConsoleTitle(string title) => System.Console.Title = title;
    internal static string FormatText(string format, object arg) => string.Format(format, arg);
    internal static void LogException(Gardalor.IMcLogger logger, Exception ex, string message) => logger.LogException(ex, message);
}
