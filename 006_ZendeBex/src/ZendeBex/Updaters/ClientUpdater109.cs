/*
 * Updates the older client, and on construction makes sure the updater runs with a console window.
 * If there is no window, it relaunches itself with the same arguments and exits. Update first
 * tries to uninstall the client on OS version 5.1, using the uninstall command stored in the
 * registry. It then installs .NET 4.6.1 and the player, where failures are only logged. Finally it
 * opens a window whose control lets the user save a copy of the client installer.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using System.Runtime.InteropServices;
using ZendeBex.Localization;
using ZendeBex.Utils;
using CommonTools.RegistryKey;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace ZendeBex.Updaters
{
    class ClientUpdater109 : CommonUpdater
    {
        const string ClientAppIdx64 = "MelneDorClient(x64)";
        const string ClientAppIdx86 = "MelneDorClient";

        /// <summary>
        /// When no console window is found, the constructor never returns, because
        /// RestartWithWindow ends the process.
        /// </summary>
        public ClientUpdater109(string[] args, Mutex mutex, IProcessService processService) : base(args, processService)
        {
            if (!IsRunningWithoutWindow())
                return;

            RestartWithWindow(args, mutex);
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        /// <summary>
        /// A missing kernel32 export counts as having a window, so no restart happens there.
        /// </summary>
        private static bool IsRunningWithoutWindow()
        {
            try
            {
                return GetConsoleWindow() == IntPtr.Zero;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Outside Windows there is no console window to ask for; the updater goes on as it was started.
                return false;
            }
        }

        /// <summary>
        /// Arguments that contain a space are wrapped in quotes, so {"-user", "a b"} becomes -user
        /// "a b". The mutex is released before the new process starts, so a new instance waiting on
        /// it is not blocked, and Exit(0) then ends this one.
        /// </summary>
        private static void RestartWithWindow(string[] args, Mutex mutex)
        {
            string processFilePath = Assembly.GetEntryAssembly().CodeBase;
            string argsString = string.Join(" ", args.Select(s => s.Contains(' ') ? "\"" + s + "\"" : s));

            mutex.ReleaseMutex();

            Process.Start(processFilePath, argsString);

            Environment.Exit(0);
        }

        public override void Update()
        {
            // если идет обновление на винду ХР, то сначала сносим клиента, потом пытаемся обновиться в обычном порядке
            if (Environment.OSVersion.Version.Major == 5
                && Environment.OSVersion.Version.Minor == 1
                && !TryRemoveClient(ClientAppIdx86))
            {
                // This runs on version 5.1 only when the x86 removal returned false. The x64
                // result is ignored, and the update goes on either way.
                TryRemoveClient(ClientAppIdx64);
            }

            WriteToLog("Проверяем установку Net 4.6.1.");

            try
            {
                NetInstaller.CheckAndInstallNet461(ProcessService, AppPath);
                WriteToLog("Проверка установки Net успешно завершена.");
            }
            catch (Exception ex)
            {
                WriteToLog(ex.ToString());
                WriteToLog("Продолжаем процесс обновления все равно. Инсталятор .net может вернуть exit код != 0, если .net уже была установлена.");
            }

            // A player installer failure is only logged and does not stop the update.
            try
            {
                StartPlayerInstaller();
            }
            catch (Exception ex)
            {
                WriteToLog("Ошибка при обновлении плеера" + ex);
            }

            // показываем сообщение об обновлении
            var app = new Application();

            // The installer is found by a wildcard name pattern, and its path is given to the
            // control that offers to save a copy.
            var installerFilePath = GetInstallerFilePath("*client *installer*.exe");

            var uc = new OldVersionSaveUpdater(installerFilePath);
            var window = new Window
            {
                Content = uc,
                Title = Localization.Localization.ClientUpdateName,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize
            };

            // Run blocks until the window is closed, so Update returns only after the user closes
            // it.
            app.Run(window);
        }

        /// <summary>
        /// Пытаемся деинсталировать клиент из-под виндов на которых он не собирается
        /// </summary>
        private bool TryRemoveClient(string clientAppId)
        {
            WriteToLog("On WinXp trying to remove 1.9 Client");
            // The key name is the application id plus "_is1", looked up in the 32-bit registry
            // view.
            string unistallKeyStr = RegistryKeyUtil.GetWindowsUnistallKey(clientAppId + "_is1", RegistryKeyLocation.Default, RegistryWowVersion.X32);
            string unistallCommandPath = WinRegistryHelper.ReadRegHklmValue(unistallKeyStr, "UninstallString");

            if (string.IsNullOrEmpty(unistallCommandPath))
            {
                WriteToLog($"Couldn't get unistall path from {RegistryKeyLocation.Hklm.ToNode(RegistryKeyLocationMode.Software)}" + unistallKeyStr);
                // HKCU is read only when the HKLM value is null or empty.
                unistallCommandPath = WinRegistryHelper.ReadHkcuValue(unistallKeyStr, "UninstallString");
            }

            if (string.IsNullOrEmpty(unistallCommandPath))
            {
                WriteToLog($"Couldn't get unistall path from {RegistryKeyLocation.Hkcu.ToNode(RegistryKeyLocationMode.Software)}" + unistallKeyStr);
                return false;
            }
            try
            {
                // The process is started without waiting, so true means only that the uninstaller
                // started, not that removal finished.
                Process.Start(unistallCommandPath);
            }
            catch (Exception e)
            {
                WriteToLog("Couldn't start uninstall process " + unistallCommandPath + e);
                return false;
            }
            return true;

        }
    }
}
