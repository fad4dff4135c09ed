/*
 * Windows hooks for the NVR server update. The OS check requires version 6.1.7601 or later. The
 * platform update installs .NET 4.6.1 and runs the player installer. Package registration writes
 * the client update folder and version under a brand key in the 32-bit HKLM view.
 * _rebootWindowsAfterNet461Install carries the need for a restart from the .NET step to
 * PlatformSpecificRebootOsIfRequired, so it only matters if the update step ran first.
 * RebootMachineAndReRunApp saves the arguments to a file and schedules the updater to run once
 * after the restart.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Windows.Forms;
using CommonTools.RegistryKey;
using ZendeBex.Utils;
using Microsoft.Win32;
using UpdaterCommon;
using UpdaterCommon.Updaters;

namespace ZendeBex.Updaters
{
    public class NvrServerUpdaterWindows : NvrServerUpdater
    {
        /// <summary>
        /// One key holds two values: Path, for the update package folder, and Version, for the
        /// client version.
        /// </summary>
        private static readonly string RegirstryKeyPath =
        RegistryKeyUtil.GetComplexBrandKey("ClientUpdate", RegistryKeyLocation.Default, RegistryKeyLocationMode.Software);

        /// <summary>
        /// Set only when .NET 4.6.1 was missing before the install attempt. It stays set even if
        /// that install then throws.
        /// </summary>
        private bool _rebootWindowsAfterNet461Install;

        public NvrServerUpdaterWindows(string[] args, IProcessService processServiceWindows) : base(args, processServiceWindows)
        {
        }

        protected override bool IsOsSupported()
        {
            if (!IsOsVersionWindows7Sp1OrAbove())
            {
                Logger.WriteToLog($"Текущая версия ОС не поддерживается {Environment.OSVersion.VersionString}");
                return false;
            }
            Logger.WriteToLog("Запускаем обновление nvr");
            return true;
        }

        private const string ClientAutoUpdatePackagePathRegParameter = "Path";
        private const string ClientAutoUpdatePackageVersionRegParameter = "Version";
        private const string ClientUpdateSubFolderName = "MelneDorClientUpdate";

        protected override void PlatformSpecificUpdate()
        {
            TryUpdateNetFramework();
            TryUpdateCalviRa();
        }

        protected override void RegisterClientUpdatePackages()
        {
            // The path is written first. A missing package folder throws here, so no version is
            // written in that case.
            WriteClientUpdatePathToRegistry();
            WriteVersionToregistry();
        }

        protected override void PlatformSpecificRebootOsIfRequired()
        {
            if (!_rebootWindowsAfterNet461Install)
            {
                return;
            }
            // This forces a restart after 5 seconds through a hidden cmd. The method does not wait
            // for it.
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "cmd";
            startInfo.Arguments = "/C shutdown -f -r -t 5";
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            Logger.WriteToLog("Перезагрузка..."+Environment.NewLine);
            Process.Start(startInfo);
        }

        private void TryUpdateNetFramework()
        {
            try
            {
                // The folder of the running executable is passed to the .NET installer as the
                // application path.
                var processPath = Path.GetDirectoryName(Application.ExecutablePath);
                if (NetInstaller.IsRequiredInstallNet461())
                {
                    _rebootWindowsAfterNet461Install = true;
                    Logger.WriteToLog("Net 4.6 не установлен. По завершению процесса установки компьютер будет перезагружен." + Environment.NewLine);
                }

                // The install runs on both branches; the check above only decides whether a
                // restart follows. Any error is logged with its message and swallowed.
                NetInstaller.CheckAndInstallNet461(ProcessService, processPath);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Ошибка при попытке обновления Net" + Environment.NewLine + ex.Message);
            }
        }

        protected override int RebootMachineAndReRunApp()
        {
            // Args are written one per line to externalArgsFile next to the executable. The
            // RunOnce value starts the updater with -externalargs pointing at that file, at the
            // next logon of the current user. Each step logs and rethrows, so a failed file or
            // registry write stops the restart. The method returns 0 only once shutdown has been
            // started.
            string appPath = Assembly.GetEntryAssembly().Location;
            string argsFilePath = Path.Combine(Path.GetDirectoryName(appPath), "externalArgsFile");
            try
            {
                File.WriteAllLines(argsFilePath, Args);
            }
            catch (Exception)
            {
                Logger.WriteToLog("Ошибка во время создания файла внешних аргументов cmd.");
                throw;
            }
            
            try
            {
                //set our updater to start after reboot
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(RegistryKeyUtil.GetSoftwareKey("Microsoft\\Windows\\CurrentVersion\\RunOnce", RegistryKeyLocation.Default), RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (rk == null)
                {
                    throw new Exception("Не удалось создать ключ в реестре. Причина неизвестна.");
                }
                rk.SetValue("ZendeBex", $"\"{appPath}\" -externalargs \"{argsFilePath}\"", RegistryValueKind.String);
            }
            catch (Exception)
            {
                Logger.WriteToLog("Ошибка во время работы с реестром Windows.");
                throw;
            }

            try
            {
                Process.Start("shutdown.exe", "-r -t 0 -f");
            }
            catch (Exception)
            {
                Logger.WriteToLog("Не удалось запустить процесс ребута.");
                throw;
            }
            return 0;
        }

        private void TryUpdateCalviRa()
        {
            try
            {
                // waitExit is false, so with ProcessServiceWindows the timeout does not apply. The
                // returned code is ignored.
                ProcessService.LaunchProgram("CalviRa Installer.exe", "/verysilent", false, 60000);
            }
            catch (Exception ex)
            {
                Logger.WriteToLog("Ошибка при попытке обновления MelneDor Player" + Environment.NewLine + ex.Message);
            }
        }

        private void WriteVersionToregistry()
        {
            var exePath = Path.Combine(Destinationfolder, "MelneDor.exe");
            // With no MelneDor.exe present, no version is written, while the path entry still is.
            if (!File.Exists(exePath))
            {
                return;
            }

            var newClientFileInfo = FileVersionInfo.GetVersionInfo(exePath);
            string clientVersion = newClientFileInfo.ProductVersion;

            WinRegistryHelper.WriteHklm32RegKeyValue(RegirstryKeyPath, ClientAutoUpdatePackageVersionRegParameter, clientVersion);
        }

        private void WriteClientUpdatePathToRegistry()
        {
            var updatePackageFolder = Path.Combine(Destinationfolder, ClientUpdateSubFolderName);
            if (!Directory.Exists(updatePackageFolder))
            {
                // This also prevents the version write, because RegisterClientUpdatePackages calls
                // this method first.
                throw new DirectoryNotFoundException("No client update folder found");
            }
            WinRegistryHelper.WriteHklm32RegKeyValue(RegirstryKeyPath, ClientAutoUpdatePackagePathRegParameter, updatePackageFolder);
        }

        /// <summary>
        /// Обновлять Net разрешается только на ОС Windows версии 7 SP1 и выше
        /// версия 6.2.9200.0 это windows 8
        /// </summary>
        private static bool IsOsVersionWindows7Sp1OrAbove()
        {
            // Versions compare field by field against 6.1.7601.0. So 6.1.7600.0 fails, and
            // 6.2.9200.0 or 10.0 passes.
            Version currentOsVersion = Environment.OSVersion.Version;
            Version checkWithVersion = new Version("6.1.7601.0");
            if (currentOsVersion < checkWithVersion)
            {
                Logger.WriteToLog(currentOsVersion + " < 6.1.7601.0");
                return false; //older than 7 SP1
            }
            if (currentOsVersion >= checkWithVersion)
            {
                Logger.WriteToLog(currentOsVersion + " >= 6.1.7601.0"); //windows >= 7 SP1
                return true;
            }
            Logger.WriteToLog($"Версия ОС Windows {Environment.OSVersion.VersionString}");
            return false;
        }
    }
}
