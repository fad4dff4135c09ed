using System;
using System.Collections.Generic;
using Gardalor.ClientServer.LicenseInstall;

namespace Configurator.LicenseInstall
{
    /// <summary>The activation server as the wizard uses it (ActivationServiceProvider).</summary>
    internal interface IActivationServiceProvider
    {
        bool PingActivationService();

        SoftKeyInfo ActivateSoftKey(Guid activationCode, byte[] softKeyC2VBytes);

        byte[] GetSoftKeyLicenseBytes(SoftKeyInfo softKeyInfo);

        byte[] GetUsbKeyLicenseBytes(UsbKeyInfo usbKeyInfo);
    }

    /// <summary>The licence keys of the video server (ServerLicenseKeysInfoProvider).</summary>
    internal interface IServerLicenseKeysInfoProvider
    {
        bool IsOnlineLicenseActivationSupported();

        List<LicenseKeyInfo> GetAvailableLicenseKeysInfo();

        byte[] GetSoftKeyC2VBytes();

        void InstallSoftKeyLicense(byte[] softKeyLicenseBytes);

        void InstallUsbKeyLicence(byte[] usbKeyLicenseBytes);
    }

    /// <summary>Shows a step of the wizard (the window's runner in LicenseInstallerConstructor).</summary>
    internal interface ILicenseInstallTaskRunner
    {
        void RunTask(LicenseInstallStepVm licenseInstallStepVm);
    }

    internal enum ActivationTypes
    {
        Online,
        Offline,
    }

    /// <summary>How the licence wizard ended.</summary>
    public enum LicenseInstallationStatus
    {
        Succeeded,
        Failed,
        Cancelled,
    }

    /// <summary>Why the licence wizard failed (shown by ErrorOccuredVm).</summary>
    internal enum LicenseInstallErrors
    {
        VideoServerUnavailable,
        VideoServerNotSupportOnlineActivation,
        VideoServerNotReceivedAvailableLicenses,
        SoftKeyOnlineErrorWhenActivation,
        SoftKeyOnlineErrorWhenReceivedLicense,
        UsbKeyOnlineErrorWhenReceivedLicense,
        SoftKeyOfflineErrorWhenC2VGeneration,
        SoftKeyOfflineErrorWhenSavindToDriveC2V,
        LicenceFileNotMatchUsbId,
        SoftKeyCloneDetectedWhenInstall,
        SoftKeyErrorWhenInstall,
        UsbKeyErrorWhenInstall,
    }

    /// <summary>The licence wizard's log (Logs/LicenseInstall.log).</summary>
    internal static class LicenseInstallLogger
    {
        public static void LogInfo(string message)
        {
            Logger.CreateLogger("LicenseInstall").LogInfo(message);
        }
    }
}
