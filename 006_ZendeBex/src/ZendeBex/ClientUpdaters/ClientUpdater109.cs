/*
 * Handles the update path used when neither "-serverupdate" nor "-version" is passed. If the
 * process has no console window, it relaunches itself with the same arguments and exits.
 * Otherwise, UpdateClient may uninstall an older client on Windows XP and runs the player
 * installer. It then shows a WPF window hosting OldVersionSaveUpdater, which is given the single
 * client installer found beside the executable. The mutex is handed in only so it can be released
 * before the relaunch.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using ZendeBex.Localization;
using ZendeBex.Utils;
using Application = System.Windows.Application;

namespace ZendeBex.ClientUpdaters
{
    class ClientUpdater109 : Updater
    {
        /// <summary>
        /// The base constructor runs first and has already parsed and validated the arguments, so a
        /// relaunch only happens with an argument set that passed those checks.
        /// </summary>
        public ClientUpdater109(string[] args, Mutex mutex) : base(args)
        {
            if (!IsRunningWithoutWindow())
            {
                return;
            }

            // RestartWithWindow ends with Environment.Exit, so when this line runs the constructor
            // never returns to its caller.
            RestartWithWindow(args, mutex);
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        private static bool IsRunningWithoutWindow()
        {
            // GetConsoleWindow gives a zero handle when no console is attached to the process,
            // which is the case treated here as running without a window.
            return GetConsoleWindow() == IntPtr.Zero;
        }

        private static void RestartWithWindow(string[] args, Mutex mutex)
        {
            var assembly = Assembly.GetEntryAssembly().CodeBase;

            // Any argument containing a space is wrapped in double quotes so the child process
            // sees it as one token; for example the pair "-user", "my user" is passed on as -user
            // "my user".
            var argLine = string.Join(" ",
                args.Select(s => s.Contains(' ') ? "\"" + s + "\"" : s));

            // The mutex is released before the new process starts, so the relaunched instance can
            // acquire it. ReleaseMutex must be called on the thread that owns the mutex.
            mutex.ReleaseMutex();

            Process.Start(assembly, argLine);

            Environment.Exit(0);
        }

        public override void UpdateClient()
        {
            // Version 5.1 is Windows XP. The x86 uninstall entry is tried first, and the x64 entry
            // is tried only when that attempt returns false.
            if (Environment.OSVersion.Version.Major == 5
                && Environment.OSVersion.Version.Minor == 1 // Windows XP
                && !TryRemoveClient(ClientAppIdx86))

                TryRemoveClient(ClientAppIdx64);

            try
            {
                // A failure in the player installer is only logged, so the installer window below
                // is still shown.
                StartPlayerInstaller();
            }
            catch (Exception ex)
            {
                WriteToLog("Ошибка при обновлении плеера" + ex);
            }

            var app = new Application();

            // Throws before any window is created if no file, or more than one file, matches the
            // client installer pattern.
            var installerFullPath = GetInstallerFilePath(Updater.ClientInstallerNameRe);

            var window = new Window
                {
                    Content = new OldVersionSaveUpdater(installerFullPath), 
                    Title = Localization.Localization.ClientUpdateName,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize
                };

            // Blocks until the window is closed.
            app.Run(window);
        }

        private const string ClientAppIdx64 = "CallevelGorizontClient(x64)";
        private const string ClientAppIdx86 = "CallevelGorizontClient";

        private bool TryRemoveClient(string clientAppId)
        {
            WriteToLog("On WinXp trying to remove 1.9 Client");

            // The uninstall key is the app id plus the "_is1" suffix. HKLM is read first, and HKCU
            // is used only when HKLM gives no value.
            var uninstallRegistryKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + clientAppId + "_is1";
            var uninstallFilePath = WinRegistryHelper.ReadRegHklmValue(uninstallRegistryKey, "UninstallString");

            if (string.IsNullOrEmpty(uninstallFilePath))
            {
                WriteToLog("Couldn't get unistall path from HKLM/" + uninstallRegistryKey);
                uninstallFilePath = WinRegistryHelper.ReadHkcuValue(uninstallRegistryKey, "UninstallString");
            }

            if (string.IsNullOrEmpty(uninstallFilePath))
            {
                WriteToLog("Couldn't get unistall path from HKCU/" + uninstallRegistryKey);
                return false;
            }

            try
            {
                // The uninstaller is started but not waited on, so true means the process
                // launched, not that the removal finished.
                Process.Start(uninstallFilePath);
            }
            catch (Exception ex)
            {
                WriteToLog("Couldn't start uninstall process " + uninstallFilePath + ex);
                return false;
            }

            return true;
        }
    }
}
