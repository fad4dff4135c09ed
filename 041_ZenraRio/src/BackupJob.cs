/*
 * Builds a backup snapshot of server data after pruning older snapshots. Run makes sure the backup
 * root exists and calls DeleteOldSnapshots on it. It then creates a folder named from the snapshot
 * time, with a server-ID subfolder inside it. A data folder inside that receives the data files
 * and a copy of the extra folder, and config files and their path notes go into another subfolder
 * of the snapshot. Each copy step catches and logs its own per-file or per-folder exceptions, and
 * anything that escapes a step is logged once by Run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

// Собирает снимок данных сервера в папке с датой-временем и идентификатором сервера,
// перед этим удаляя устаревшие снимки. При исключении записывает его в лог.
internal class BackupJob
{
    // ─── Константы ────────────────────────────────────────────────
    // Сколько снимков хранить по одному на месяц
    private const int MonthlyKeepCount = 36;
    // Сколько снимков хранить по одному на день
    private const int DailyKeepCount = 45;
    // Сколько прочих снимков хранить
    private const int ExtraKeepCount = 24;
    // Формат даты-времени с точностью до мс
    private const string TimeFormatWithMilliseconds = "yyyy-MM-dd HH.mm.ss.fff";
    // Формат даты-времени с точностью до секунды
    private const string TimeFormat = "yyyy-MM-dd HH.mm.ss";

    // ─── Поля ─────────────────────────────────────────────────────
    // Время снимка
    private readonly DateTime m_SnapshotTime;
    // Идентификатор сервера — имя вложенной папки снимка
    private readonly Guid m_ServerId;
    // Корень хранилища снимков
    private readonly string m_BackupRoot;
    // Файлы, копируемые в папку данных снимка
    private readonly List<string> m_DataFiles;
    // Файлы конфигурации, сохраняемые в снимке
    private readonly List<string> m_ConfigFiles;
    // Папка, содержимое которой копируется в папку данных снимка
    private readonly string m_ExtraFolder;

    /// <summary>
    /// Stores the arguments as they are; the two lists are kept by reference, so changes the caller
    /// makes to them before Run are seen by the copy steps.
    /// </summary>
    public BackupJob(
        DateTime snapshotTime,
        string backupRoot,
        Guid serverId,
        List<string> dataFiles,
        List<string> configFiles,
        string extraFolder
    )
    {
        m_SnapshotTime = snapshotTime;
        m_ServerId = serverId;
        m_BackupRoot = backupRoot;
        m_DataFiles = dataFiles;
        m_ConfigFiles = configFiles;
        m_ExtraFolder = extraFolder;
    }

    /// <summary>Основной метод: удалить устаревшие снимки, создать новый и скопировать в него данные.</summary>
    public void Run()
    {
        try
        {
            // Creates the root if it is missing, then checks again, so that if creation does not
            // produce a folder, pruning and copying are skipped.
            if (!DirectoryExists(m_BackupRoot))
                CreateDirectory(m_BackupRoot);

            if (DirectoryExists(m_BackupRoot))
            {
                // Pruning runs before the new snapshot folder is created, so the new snapshot is
                // not part of the set that is counted and sorted.
                DeleteOldSnapshots();

                // Throws if a folder for the same time and server ID already exists; the catch
                // below logs it and nothing is copied.
                string str_snap_root = CreateSnapshotFolder();
                string str_persist_dir = CreateDataFolder(str_snap_root);

                // Data files and the extra folder share one data folder, so an extra-folder entry
                // with the same name as a data file targets the same path.
                if (DirectoryExists(str_persist_dir))
                {
                    CopyDataFiles(str_persist_dir);
                    CopyExtraFolder(str_persist_dir);
                }
                if (DirectoryExists(str_snap_root))
                {
                    SaveConfigFiles(str_snap_root);
                }
            }
        }
        catch (Exception ex)
        {
            // Last-resort handler for anything the step methods do not catch themselves, such as a
            // failure listing the root or a duplicate snapshot folder.
            ReportError(ex, Module.v<string>(155374159u));
        }
    }

    /// <summary>Создать папку данных внутри снимка.</summary>
    private string CreateDataFolder(string snapshotFolder)
    {
        // Returns the path even when it already existed, which lets a second call reuse the
        // folder.
        string dataFolder = CombinePath(snapshotFolder, Module.w<string>(2084980934u));
        if (!DirectoryExists(dataFolder))
            CreateDirectory(dataFolder);
        return dataFolder;
    }

    /// <summary>Создать папку снимка с именем даты-времени и идентификатором сервера внутри хранилища.</summary>
    private string CreateSnapshotFolder()
    {
        // The path is root, then the snapshot time formatted with the invariant culture, then the
        // server ID, so several servers backed up at the same time share one time folder.
        string folder = System.IO.Path.Combine(
            System.IO.Path.Combine(m_BackupRoot, m_SnapshotTime.ToString(Module.y<string>(1129565144u), (IFormatProvider)InvariantCulture())),
            m_ServerId.ToString(Module.z<string>(660025147u))
        );
        // A duplicate snapshot path is treated as an error rather than merged into, so an earlier
        // snapshot is never overwritten.
        if (DirectoryExists(folder))
            throw new Exception(Module.u<string>(1288480193u));
        CreateDirectory(folder);
        return folder;
    }

    /// <summary>Скопировать файлы конфигурации в папку снимка.</summary>
    private void SaveConfigFiles(string snapshotFolder)
    {
        // index counts every config entry, including ones that fail or do not exist, so each
        // output name keeps the position of its entry in m_ConfigFiles.
        int index = 0;
        foreach (string configFile in m_ConfigFiles)
        {
            try
            {
                // The config subfolder is looked up and created inside the loop; with an empty
                // list it is never created.
                string configFolder = CombinePath(snapshotFolder, Module.u<string>(886137422u));
                if (!DirectoryExists(configFolder))
                    CreateDirectory(configFolder);

                if (DirectoryExists(configFolder))
                {
                    if (FileExists(configFile))
                    {
                        // The index goes between the name and the extension, so two entries both
                        // named app.json at positions 0 and 2 become app0.json and app2.json and
                        // do not collide.
                        FileOps.CopyFile(configFile, CombinePath(configFolder, GetFileNameWithoutExtension(configFile) + index.ToString((IFormatProvider)InvariantCulture()) + System.IO.Path.GetExtension(configFile)));
                    }
                    // Written even when the source file is missing: a text file holding the
                    // original source path, named like the copy plus an extra suffix, so the
                    // snapshot records where each config entry came from.
                    System.IO.File.WriteAllText(
                        CombinePath(configFolder, GetFileNameWithoutExtension(configFile) + index.ToString((IFormatProvider)CultureInfo.InvariantCulture) + System.IO.Path.GetExtension(configFile) + Module.v<string>(1042548945u)),
                        configFile,
                        Encoding.UTF8
                    );
                }
            }
            catch (Exception ex)
            {
                // One failing config entry is logged and the loop moves on to the next entry.
                ErrorLog.LogException(ex, Module.w<string>(1121219803u));
            }
            index++;
        }
    }

    /// <summary>Скопировать файлы данных в папку снимка.</summary>
    private void CopyDataFiles(string dataFolder)
    {
        foreach (string dataFile in m_DataFiles)
        {
            try
            {
                // Only the file name is kept, so sources from different folders with the same name
                // map to the same target path in the data folder.
                string fileName = GetFileName(dataFile);
                // Entries that FileExists rejects, or that have no file name, are skipped
                // silently.
                if (FileExists(dataFile) && fileName != null)
                    CopyFile(dataFile, CombinePath(dataFolder, fileName));
            }
            catch (Exception ex)
            {
                ReportError(ex, Module.v<string>(2960931870u));
            }
        }
    }

    /// <summary>Скопировать содержимое дополнительной папки в папку снимка.</summary>
    private void CopyExtraFolder(string dataFolder)
    {
        // A missing extra folder is skipped without logging.
        if (!DirectoryExists(m_ExtraFolder))
            return;
        try
        {
            DirectoryInfo source = GetDirectoryInfo(m_ExtraFolder);
            DirectoryInfo target = GetDirectoryInfo(dataFolder);
            // Copies the whole tree; one exception stops the rest of the copy and is logged with
            // the extra folder's path.
            CopyDirectory(source, target);
        }
        catch (Exception ex)
        {
            ReportError(ex, FormatText(Module.y<string>(3776023798u), m_ExtraFolder));
        }
    }

    /// <summary>
    /// Recursively mirrors source into target: it creates target, copies the files at this level,
    /// then creates each subfolder under target and recurses into it.
    /// </summary>
    private static void CopyDirectory(DirectoryInfo source, DirectoryInfo target)
    {
        CreateDirectory(GetFullName(target));
        foreach (FileInfo file in GetFiles(source))
        {
            string targetFile = CombinePath(GetFullName(target), GetName(file));
            CopyFile(GetFullName(file), targetFile);
        }
        foreach (DirectoryInfo subDir in GetDirectories(source))
        {
            DirectoryInfo targetSubDir = CreateSubdirectory(target, GetName(subDir));
            CopyDirectory(subDir, targetSubDir);
        }
    }

    /// <summary>
    /// Удалить устаревшие снимки, оставив последние снимки по одному на месяц,
    /// по одному на день и несколько прочих.
    /// </summary>
    private void DeleteOldSnapshots()
    {
        // Only the top-level time folders are considered; the server-ID folders inside them are
        // removed or kept together with their time folder.
        string[] folders = GetDirectoryPaths(m_BackupRoot);
        // With fewer than 10 folders nothing is pruned, whatever the retention counts say.
        if (folders.Length < 10)
            return;

        // Sorting by name puts the folders in ascending time order when the names parse; since the
        // queues drop from the front, each one ends up holding the newest folders of its kind.
        IOrderedEnumerable<string> dir_files = System.Linq.Enumerable.OrderBy(folders, (string folder) => folder);
        Queue<string> a_hr = new Queue<string>();
        Queue<string> a_da = new Queue<string>();
        Queue<string> a_mi = new Queue<string>();
        // n_h holds the month and n_d the day of the previous folder that went to a tier queue; -1
        // makes the first parsed folder start a new month.
        int n_h = -1;
        int n_d = -1;

        foreach (string dir_info in dir_files)
        {
            try
            {
                DateTime a_fi;
                // Folders whose names match neither format are never queued, so the second loop
                // deletes them too.
                if (DateTime.TryParseExact(
                    GetName(GetDirectoryInfo(dir_info)),
                    new string[] { Module.w<string>(1414408126u), Module.y<string>(999453418u) },
                    (IFormatProvider)InvariantCulture(),
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                    out a_fi))
                {
                    // A folder whose month differs from the previous queued folder goes to the
                    // monthly tier; past 36 entries, the oldest is dropped.
                    if (a_fi.Month != n_h)
                    {
                        n_h = a_fi.Month;
                        a_hr.Enqueue(dir_info);
                        while (a_hr.Count > MonthlyKeepCount)
                            a_hr.Dequeue();
                    }
                    else if (a_fi.Day != n_d)
                    {
                        n_d = a_fi.Day;
                        a_da.Enqueue(dir_info);
                        while (a_da.Count > DailyKeepCount)
                            a_da.Dequeue();
                    }
                    else
                    {
                        a_mi.Enqueue(dir_info);
                        while (a_mi.Count > ExtraKeepCount)
                            a_mi.Dequeue();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex, Module.z<string>(873786936u));
            }
        }

        // dir_files is enumerated again and re-sorted, and every folder that is in none of the
        // three queues is deleted.
        foreach (string dir_info in dir_files)
        {
            if (!a_hr.Contains(dir_info) && !a_da.Contains(dir_info) && !a_mi.Contains(dir_info))
            {
                try
                {
                    // Each deletion has its own catch, so one locked folder does not stop the
                    // others from being removed.
                    DeleteFolder(dir_info);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex, Module.z<string>(682134962u));
                }
            }
        }
    }

    /// <summary>Рекурсивно удалить папку со всем содержимым.</summary>
    private static void DeleteFolder(string folder)
    {
        // Both listings are taken before anything is deleted, so the loops work on fixed arrays.
        string[] files = GetFilePaths(folder);
        string[] subFolders = GetDirectoryPaths(folder);
        foreach (string file in files)
        {
            try { DeleteFile(file); }
            catch (Exception ex) { ReportError(ex, FormatText(Module.y<string>(3421261727u), file)); }
        }
        // Subfolder calls are not wrapped because each call catches its own file and folder
        // errors.
        foreach (string subFolder in subFolders)
            DeleteFolder(subFolder);
        // Non-recursive delete: it succeeds only if every file and subfolder above was removed,
        // and otherwise the failure is logged and the folder stays.
        try { DeleteDirectory(folder, false); }
        catch (Exception ex) { ReportError(ex, FormatText(Module.w<string>(3769911650u), folder)); }
    }

    // ─── static-хелперы ───────────────────────────────────────────
    internal static bool DirectoryExists(string path) => System.IO.Directory.Exists(path);
    internal static DirectoryInfo CreateDirectory(string path) => System.IO.Directory.CreateDirectory(path);
    internal static void ReportError(Exception ex, string message) => ErrorLog.LogException(ex, message);
    internal static string CombinePath(string first, string second) => System.IO.Path.Combine(first, second);
    internal static CultureInfo InvariantCulture() => CultureInfo.InvariantCulture;
    /// <summary>
    /// Despite its name, this forwards to FileOps.IsValidPath rather than to File.Exists.
    /// </summary>
    internal static bool FileExists(string path) => FileOps.IsValidPath(path);
    internal static string GetFileNameWithoutExtension(string path) => System.IO.Path.GetFileNameWithoutExtension(path);
    internal static string GetFileName(string path) => System.IO.Path.GetFileName(path);
    internal static bool CopyFile(string source, string target) => FileOps.CopyFile(source, target);
    internal static DirectoryInfo GetDirectoryInfo(string path) => new DirectoryInfo(path);
    internal static string FormatText(string format, object arg) => string.Format(format, arg);
    internal static string GetFullName(FileSystemInfo info) => info.FullName;
    internal static FileInfo[] GetFiles(DirectoryInfo dir) => dir.GetFiles();
    internal static string GetName(FileSystemInfo info) => info.Name;
    internal static DirectoryInfo[] GetDirectories(DirectoryInfo dir) => dir.GetDirectories();
    internal static DirectoryInfo CreateSubdirectory(DirectoryInfo dir, string name) => dir.CreateSubdirectory(name);
    internal static string[] GetDirectoryPaths(string path) => System.IO.Directory.GetDirectories(path);
    internal static string[] GetFilePaths(string path) => System.IO.Directory.GetFiles(path);
    internal static bool DeleteFile(string path) => FileOps.DeleteFile(path);
    internal static void DeleteDirectory(string path, bool recursive) => System.IO.Directory.Delete(path, recursive);
}
