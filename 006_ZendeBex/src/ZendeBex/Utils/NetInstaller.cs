/*
 * Ensures .NET Framework 4.6.1 or newer is present. It reads the Release value under the v4 Full
 * setup key. When that value is too low or unreadable, it runs the offline installer found in the
 * application folder, then waits for the installer's helper processes to finish. Failure to find
 * or run the installer is raised as an exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CommonTools.RegistryKey;
using Microsoft.Win32;
using UpdaterCommon;

namespace ZendeBex.Utils
{
    /// <summary>
    /// Запуск net.framework сетевого инсталлятора.
    /// </summary>
    public static class NetInstaller
    {
        public static void CheckAndInstallNet461(IProcessService processService, string appPath)
        {
            if (IsNet461Installeed())
                return;

            // Only the top level of appPath is searched, and exactly one match is required; both
            // no match and several matches throw.
            var files = Directory.GetFiles(appPath, "NDP461-KB3102436-x86-x64-AllOS-ENU.exe");
            if (files.Length != 1)
            {
                Logger.WriteToLog("Файл не найден NDP461-KB3102436-x86-x64-AllOS-ENU.exe");
                throw new Exception("Файл не найден NDP461-KB3102436-x86-x64-AllOS-ENU.exe");
            }

            var installNetPath = files[0];
            Logger.WriteToLog("Запускаем инсталлятор.");

            // Runs the installer with a progress UI and no reboot, passing 3600000 ms (one hour).
            // Only exit code 0 counts as success; any other code throws.
            var ret = processService.LaunchProgram(installNetPath, " /passive /norestart", true, 3600000);
            if (ret == 0)
            {
                Logger.WriteToLog("Net инсталлятор успешно отработал.");
                // Ждем до часа, пока завершатся остальные процессы установщика net framework
                WaitUntilProcessEnded("KB3102436", 60);
                Logger.WriteToLog("Net инсталлятор - дождались выхода.");
            }
            else
            {
                throw new Exception("Net инсталлятор не отработал. Exit code = " + ret + ". " + installNetPath);
            }
        }

        public static bool IsRequiredInstallNet461()
        {
            return !IsNet461Installeed();
        }

        /// <summary>
        /// Проверка установлен ли net.framework 4.6.1
        /// </summary>
        /// <returns></returns>
        private static bool IsNet461Installeed()
        {
            var keyPath = RegistryKeyUtil.GetSoftwareKey(@"Microsoft\NET Framework Setup\NDP\v4\Full\");
            uint version;
            try
            {
                // A missing value reaches uint.Parse as null and throws, as does non-numeric text;
                // both are logged and reported as not installed, which leads to an install
                // attempt.
                version = uint.Parse(WinRegistryHelper.ReadRegHklmValue(keyPath, "Release"));
            }
            catch(Exception e)
            {
                Logger.WriteToLog("Ошибка при определении установленной версии Net " + e);
                return false;
            }
            // 394254 is the lowest Release value that counts as installed here; anything below it
            // triggers an install.
            return version >= 394254;
        }

        /// <summary>
        /// Ожидание заврешения процесса инсталляции сетевого фреймворка.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="maxMinutes"></param>
        private static void WaitUntilProcessEnded(string name, int maxMinutes)
        {
            var start = DateTime.Now;
            // The deadline is fixed from the start time; with maxMinutes of 60 and a poll every 10
            // s, about 360 checks run at most.
            while (DateTime.Now < start + TimeSpan.FromMinutes(maxMinutes))
            {
                bool anyProcessExists;
                try
                {
                    // Matching is a case-insensitive substring test on process names; if the
                    // process list cannot be read, the wait ends at once.
                    anyProcessExists = Process.GetProcesses().Any(
                        process => process.ProcessName.ToUpper().Contains(name.ToUpper()));
                }
                catch(Exception e)
                {
                    Logger.WriteToLog("Ошибка при поиске процессов " + e);
                    break;
                }
                
                if (!anyProcessExists)
                {                    
                    break;
                }
                Thread.Sleep(10 * 1000);
            }
        }
    }
}
