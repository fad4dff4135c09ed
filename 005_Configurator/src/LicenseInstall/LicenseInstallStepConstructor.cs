/*
 * Maps a wizard step view model to the WPF element that displays it, and sets the view model as
 * DataContext for interactive steps. Steps that only wait on a background operation or report an
 * outcome get a DefaultView with a localized header and description and no DataContext. The checks
 * are ordered type tests, so the first matching type wins. A step type not listed here ends in
 * ArgumentOutOfRangeException.
 */
using System;
using System.Windows;
using Gardalor.GUI;
using GUISDK.Helpers;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.LicenseInstall
{
    internal class LicenseInstallStepConstructor
    {
        public static IFrameworkInputElement ConstructView(LicenseInstallStepVm licenseInstallStepVm)
        {
            // ChoiceTryOnlineAgainOrOfflineVm, ChoiceUsbOrSoftKeyVm and SoftKeyOfflineChoiceStepVm
            // derive from ChoiceDefaultOrAlternativeVm. They must be tested before that base type
            // further down, or they would get the generic two-option view.
            if (licenseInstallStepVm is ChoiceTryOnlineAgainOrOfflineVm)
            {
                return new ChoiceTryOnlineAgainOrOffline { DataContext = licenseInstallStepVm };
            }

            if(licenseInstallStepVm is ChoiceContinueOrStartFromBeginningVm)
            {
                return new ChoiceContinueOrStartFromBeginningView { DataContext = licenseInstallStepVm };
            }

            if (licenseInstallStepVm is ChoiceUsbOrSoftKeyVm)
            {
                return new ChoiceUsbOrSoftKey { DataContext = licenseInstallStepVm };
            }

            if (licenseInstallStepVm is ChoiceOnlineOrOfflineVm)
            {
                return new ChoiceOnlineOrOfflineView { DataContext = licenseInstallStepVm };
            }

            if (licenseInstallStepVm is SoftKeyOfflineChoiceStepVm)
            {
                return new SoftKeyOfflineChoiceStep { DataContext = licenseInstallStepVm };
            }

            if (licenseInstallStepVm is SoftKeyOfflineOpenKeyFileVm)
            {
                return new SoftKeyOfflineOpenKeyFileView {DataContext = licenseInstallStepVm};
            }

            // Работы с сервером

            if(licenseInstallStepVm is AvailableKeysSearcherVm)
            {
                // Busy steps leave DisableShowLoadingIndicator unset, while the two outcome views
                // at the end set it to true.
                return new DefaultView {Header = Strings.Configurator.LicenseInstallWindow.ChoiseUsbOrSoftKey, Description = Strings.Configurator.LicenseInstallWindow.SearchingLicenses};
            }

            // Catches ChoiceDefaultOrAlternativeVm itself and any subclass not matched earlier;
            // through the DataContext the view can read DialogType and KeyIdStr.
            if (licenseInstallStepVm is ChoiceDefaultOrAlternativeVm)
            {
                return new ChoiceDefaultOrAlternativeView { DataContext = licenseInstallStepVm };
            }

            if (licenseInstallStepVm is UsbKeysAvailableSelectorVm)
            {
                return new UsbKeysAvailableSelector { DataContext = licenseInstallStepVm };
            }

            if (licenseInstallStepVm is SoftKeyActivationCodeEntererVm)
            {
                return new SoftKeyActivationCodeEnterer { DataContext = licenseInstallStepVm };
            }

            // Онлайн работы

            if (licenseInstallStepVm is ActivationServerAvailabilityCheckerVm)
            {
                // The online work steps share the OnlineKeyActivation header and differ only in
                // the description text, except the two interactive views among them.
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivation, Description = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivationConnecting };
            }

            if(licenseInstallStepVm is SoftKeyOlineLicenseActivatorVm)
            {
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivation, Description = Strings.Configurator.LicenseInstallWindow.OnlineSoftKeyActivating };
            }

            if(licenseInstallStepVm is SoftKeyOnlineLicenseReceiverVm)
            {
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivation, Description = Strings.Configurator.LicenseInstallWindow.OnlineSoftKeyReceivingLicence };
            }

            if (licenseInstallStepVm is SoftKeyOfflineC2VGeneratorVm)
            {
                return new SoftKeyOfflineC2VGenerator { DataContext = licenseInstallStepVm };
            }

            if(licenseInstallStepVm is UsbKeyOnlineLicenseReceiverVm)
            {
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivation, Description = Strings.Configurator.LicenseInstallWindow.OnlineSoftKeyReceivingLicence };
            }

            if (licenseInstallStepVm is UsbKeyOfflineLicenseReceiverVm)
            {
                return new UsbKeyOfflineLicenseReceiver { DataContext = licenseInstallStepVm };
            }
            
            if(licenseInstallStepVm is SoftKeyInstallerVm)
            {
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivation, Description = Strings.Configurator.LicenseInstallWindow.OnlineSoftKeyInstalling };
            }

            if (licenseInstallStepVm is UsbKeyOnlineInstallerVm)
            {
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.OnlineKeyActivation, Description = Strings.Configurator.LicenseInstallWindow.OnlineUsbKeyInstalling };
            }

            // Конечные выводы

            if (licenseInstallStepVm is SuccessFinishedVm)
            {
                // The success view has fixed text and no DataContext.
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.InstallationSuccessFinished, Description = Strings.Configurator.LicenseInstallWindow.InstallationSuccessFinishedHint, DisableShowLoadingIndicator = true };
            }

            // Using as plus a null check both tests the type and gives access to
            // LicenseInstallError, whose localized text becomes the description.
            var errorOccuredVm = licenseInstallStepVm as ErrorOccuredVm;
            if(errorOccuredVm != null)
            {
                return new DefaultView { Header = Strings.Configurator.LicenseInstallWindow.InstallationFailed, Description = errorOccuredVm.LicenseInstallError.GetLocalizedDescription(), DisableShowLoadingIndicator = true };
            }

            // Any step type not matched above ends here, and so does a null argument, because is
            // returns false and as returns null for it.
            throw new ArgumentOutOfRangeException("licenseInstallStepVm");
        }
    }
}
