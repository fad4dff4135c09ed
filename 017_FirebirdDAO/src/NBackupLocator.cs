/*
 * Finds nbackup.exe from the Firebird server's DefaultInstance directory in the LocalMachine
 * registry. The view that matches the process bitness is read first, and a 64-bit process falls
 * back to the 32-bit view when the key is absent there. bin\nbackup.exe is tried before the
 * directory root. If neither file exists, a FileNotFoundException naming both paths is thrown.
 */
using System;
using System.IO;
using Microsoft.Win32;

internal class NBackupLocator
{
    /// <summary>
    /// Находит путь к nbackup.exe
    /// </summary>
    /// <returns></returns>
    public static string FindNbackupPath()
    {
        RegistryView nRegView = Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32;
        string sFirebirdDir = string.Empty;
        if (!TryReadDefaultInstance(nRegView, @"SOFTWARE\Firebird Project\Firebird Server\Instances\", out sFirebirdDir) && (nRegView == RegistryView.Registry64))
        {
            // Если в дефолтной ветке программа запущена как процесс x64, то путь FB ищем в WOW3264
            TryReadDefaultInstance(RegistryView.Registry32, @"SOFTWARE\Firebird Project\Firebird Server\Instances\", out sFirebirdDir);
        }

        string resultPath = GetBinPath(sFirebirdDir);
        string subresultPath = GetRootPath(sFirebirdDir); // если Fb сервер был установлен на Клиенте

        if (File.Exists(resultPath))
        {
            return resultPath;
        }
        else if (File.Exists(subresultPath))
        {
            return subresultPath;
        }
        else
        {
            throw new FileNotFoundException($"Утилита nbackup не найдена. Место поиска: {resultPath}; {subresultPath}");
        }
    }

    private static bool TryReadDefaultInstance(RegistryView view, string defaultValue, out string instanceDir)
    {
        // instanceDir keeps defaultValue when the key is absent. GetValue also returns
        // defaultValue when the key exists without a DefaultInstance value, and the method returns
        // true in that case.
        instanceDir = defaultValue;
        RegistryKey nasLocalMachineKey = RegistryKey.OpenBaseKey (RegistryHive.LocalMachine, view);
      
        RegistryKey nasFirebirdKey = nasLocalMachineKey.OpenSubKey(@"SOFTWARE\Firebird Project\Firebird Server\Instances\", false);
        if (nasFirebirdKey != null)
        {
            instanceDir = (string)nasFirebirdKey.GetValue("DefaultInstance", defaultValue);
            return true;
        }

        return false;
    }

    private static string GetBinPath(string firebirdDir)
    {
        return Path.Combine(firebirdDir, @"bin\nbackup.exe");
    }

    private static string GetRootPath(string firebirdDir)
    {
        return Path.Combine(firebirdDir, "nbackup.exe");
    }
}
