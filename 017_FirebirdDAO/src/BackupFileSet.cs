using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

internal class BackupFileSet
{
    public readonly string DatabasePath;
    public readonly string CryptedFilePath;
    public readonly string RestoreFilePath;

    /// <summary>
    /// About 0.9 GiB, 966367641.6 bytes; the unit used by GetDatabaseSizeInGigabytes.
    /// </summary>
    private const double ArchiveSizeInBytes = 0.9 * 1024 * 1024 * 1024;
    public BackupFileSet(string databasePath)
    {
        DatabasePath = databasePath;
        CryptedFilePath = $"{DatabasePath}.CRPT";
        RestoreFilePath = $"{DatabasePath}.RST";
    }

    /// <summary>
    /// Проверяет, существует ли основная БД
    /// </summary>
    public bool DatabaseExists
    {
        get { return System.IO.File.Exists(DatabasePath); }
    }

    /// <summary>
    /// Проверяет, существует ли фаил с заблокированной базой данных
    /// </summary>
    public bool CryptedFileExists
    {
        get { return System.IO.File.Exists(CryptedFilePath); }
    }

    /// <summary>
    /// Whether the database was marked as damaged: its damaged copy (.CRPT) was set aside.
    /// </summary>
    public bool MarkedAsPerfectly
    {
        get { return CryptedFileExists; }
    }

    /// <summary>
    /// Проверяет, существует ли фаил первого нулевого архива
    /// </summary>
    public bool HasLevelZeroBackup
    {
        get { return System.IO.File.Exists(GetBackupPath(0)); }
    }

    /// <summary>
    /// Проверяет, существует ли фаил смечённой БД
    /// </summary>
    public bool RestoreFileExists
    {
        get { return System.IO.File.Exists(RestoreFilePath); }
    }

    /// <summary>
    /// Возвращает размер основного файла БД
    /// </summary>
    /// <returns></returns>
    public long GetDatabaseSize()
    {
        FileInfo fi = new FileInfo(DatabasePath);

        return fi.Length;
    }

    /// <summary>
    /// Возвращает размер залоченного файла БД
    /// </summary>
    /// <returns></returns>
    public long GetCryptedFileSize()
    {
        FileInfo fi = new FileInfo(CryptedFilePath);

        return fi.Length;
    }

    /// <summary>
    /// Выполняет перемещение основного файла БД в залоченный файл БД.
    /// </summary>
    ///         
    /// <returns></returns>
    public bool TrySwitchToCryptedFile()
    {
        if (!DatabaseExists && !CryptedFileExists)
        {
            return false;
        }
        try
        {
            // When a locked copy already exists, the current database is deleted, not moved, so
            // the older locked copy is kept.
            if (CryptedFileExists)
            {
                System.IO.File.Delete(DatabasePath);
            }
            else
            {
                System.IO.File.Move(DatabasePath, CryptedFilePath);
            }
        }
        catch (System.IO.IOException)
        {
            // Если пытаемся переименовать/удалить базу, когда к ней обращаются одновременно с нами, 
            // получаем IOException. От такой ситуации нужно грамотно выходить
            return false;
        }

        return true;
    }

    /// <summary>
    /// Выполняет перемещение грязного файла БД в основной файл БД.
    /// </summary>
    /// <returns></returns>
    public bool TryRestoreFromRestoreFile()
    {
        try
        {
            if (!RestoreFileExists)
            {
                return false;
            }

            // Удаляем основной файл, если он есть
            if (DatabaseExists)
            {
                // The result is ignored; if the delete fails, the Move below throws IOException
                // and false is returned.
                TryDeleteFile(DatabasePath);
            }

            System.IO.File.Move(RestoreFilePath, DatabasePath);
        }
        catch (System.IO.IOException)
        {
            // Если пытаемся переименовать/удалить базу, когда к ней обращаются одновременно с нами, 
            // получаем IOException. От такой ситуации нужно грамотно выходить
            return false;
        }

        return true;
    }

    /// <summary>
    /// Выполняет разблокирование базы данных (удаление залоченного файла)
    /// </summary>
    /// 
    /// <param name="nTimeoutMs">Время ожидания удаления, в мс.</param>
    /// 
    /// <returns></returns>
    public bool TryDeleteCryptedFile(int nTimeoutMs = 0)
    {
        return TryDeleteFile(CryptedFilePath, nTimeoutMs);
    }

    /// <summary>
    /// Выполняет удаление основного файла БД
    /// </summary>
    /// 
    /// <param name="nTimeoutMs">Время ожидания удаления, в мс.</param>
    /// 
    /// <returns></returns>
    public bool TryDeleteDatabase(int nTimeoutMs = 0)
    {
        return TryDeleteFile(DatabasePath, nTimeoutMs);
    }

    /// <summary>
    /// Выполняет удаление грязного файла БД
    /// </summary>
    /// 
    /// <returns></returns>
    public bool TryDeleteRestoreFile(int nRetryCount = 0)
    {
        // The argument is ignored; the retry timeout is always 5 s.
        const int cTimeoutMs = 5000;
        return TryDeleteFile(RestoreFilePath, cTimeoutMs);
    }

    /// <summary>
    /// Clears what a failed restore attempt left (the restore file), so the next attempt starts
    /// from nothing.
    /// </summary>
    public bool ResetRestoreAttemptsCounter(int nRetryCount = 0)
    {
        return TryDeleteRestoreFile(nRetryCount);
    }

    /// <summary>
    /// Выполняет удаление последнего файла-архива.
    /// </summary>
    /// 
    /// <returns></returns>
    public bool TryDeleteLatestBackup(int nRetryCount = 0)
    {
        int cTimeoutMs = 5000;
        // With no level 0 backup there is nothing to delete.
        string latestBackupPath = GetLatestBackupPath();
        return latestBackupPath.Length == 0 || TryDeleteFile(latestBackupPath, cTimeoutMs);
    }

    /// <summary>
    /// Возвращает путь к последнему файлу-архиву.
    /// </summary>
    /// <returns></returns>
    public string GetLatestBackupPath()
    {
        if (!HasLevelZeroBackup)
        {
            return string.Empty;
        }

        int nCount = CountBackups();

        if (nCount == 0)
        {
            return string.Empty;
        }

        // Assumes levels run 0 to N-1 with no holes; a missing middle level makes this point at
        // the wrong file.
        return GetBackupPath(nCount - 1);
    }

    /// <summary>
    /// Возвращает путь к файлу следующего уровня.
    /// </summary>
    /// <returns></returns>
    public string GetNextBackupPath()
    {
        if (!DatabaseExists)
        {
            return string.Empty;
        }

        int nCount = CountBackups();

        return GetBackupPath(nCount);
    }

    /// <summary>
    /// Возвращает количество файлов-архивов
    /// </summary>
    /// <returns></returns>
    public int CountBackups()
    {
        return ListBackupFiles().Count;
    }

    /// <summary>
    /// Возвращает полные имена файлов-архивов
    /// </summary>
    /// <returns></returns>
    public List<string> ListBackupFiles()
    {
        var oInfo = new DirectoryInfo(System.IO.Path.GetDirectoryName(DatabasePath));
        string fileName = Path.GetFileName(DatabasePath);

        // The wildcard also matches names such as ".BKP10" and any other suffix, so the count
        // includes them.
        return oInfo.GetFiles($"{fileName}.BKP*").Select(x => x.FullName).ToList();
    }

    /// <summary>
    /// Возвращает время создания основного формата.
    /// </summary>
    /// <returns></returns>
    public System.DateTime GetBackupCreationTimeUtc()
    {
        System.DateTime time = System.IO.File.GetCreationTimeUtc(DatabasePath);

        string file = GetLatestBackupPath();
        if (!string.IsNullOrEmpty(file))
        {
            time = System.IO.File.GetCreationTimeUtc(file);
        }

        return time;
    }

    /// <summary>
    /// Возвращает текущий размер основного файла БД, выраженный в количестве архивов.
    /// </summary>
    /// <returns></returns>
    public int GetDatabaseSizeInGigabytes()
    {
        FileInfo fi = new FileInfo(DatabasePath);

        // Integer division truncates: 2 GB gives 2, anything under 0.9 GiB gives 0.
        return (int)(fi.Length / ArchiveSizeInBytes);
    }

    /// <summary>
    /// Выполняет проверку наличия нулевого архива с отсутствующим основным файлом, в случае наличия, удаляет архив.
    /// </summary>
    /// <returns></returns>
    public bool TryDeleteObsoleteBackups()
    {
        if (!HasLevelZeroBackup)
        {
            return true;
        }

        FileInfo fi = new FileInfo(DatabasePath);

        if (!DatabaseExists)
        {
            //archive_0.fb.BKP0 exists, but archive.fb not exists

            return true;
        }
        string sEx = Path.GetExtension(DatabasePath);

        // GetExtension already includes the dot, so the pattern is "*.fb.BKP*": the backups of
        // every database with this extension.
        FileInfo[] aFiles = fi.Directory.GetFiles($"*{sEx}.BKP*");
        if (aFiles.Length == 0)
        {
            return true;
        }

        string sFile = Path.GetFileName(DatabasePath);

        foreach (FileInfo fiFile in aFiles)
        {
            try
            {
                // Removes backups whose file name does not begin with this database's name; this
                // database's own backups are kept.
                if (!fiFile.Name.StartsWith(sFile))
                {
                    fiFile.Delete();
                }
            }
            catch (IOException)
            {
                // Stops at the first locked file; files not yet reached stay in place.
                return false;
            }
        }
        return true;
    }

    private string GetBackupPath(int level)
    {
        if (level < 0)
        {
            // level can't be negative
            throw new ArgumentException("level не может быть отрицательным");
        }

        return $"{DatabasePath}.BKP{level}";
    }

    private bool TryDeleteFile(string path, int nTimeoutMs = 5000/*0x1388*/)
    {
        var startTime = DateTime.UtcNow;
        int nRetry = 0;

        // Ends after the timeout or 10 tries, whichever comes first. The first try is always made,
        // so a timeout of 0 tries once without waiting.
        while ((nRetry == 0 || !TimeHelper.IsTimeElapsed(DateTime.UtcNow, startTime, nTimeoutMs, true)) && nRetry < 10)
        {
            try
            {
                File.Delete(path);
                return true;
            }
            catch (IOException)
            {
                // Waits a tenth of the timeout between tries, for example 500 ms when the timeout
                // is 5000.
                Thread.Sleep(nTimeoutMs / 0xA);
                nRetry++;
            }
        }

        return false;
    }
}
