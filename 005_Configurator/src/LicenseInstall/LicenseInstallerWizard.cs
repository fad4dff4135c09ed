/*
 * Runs a license-installation wizard as a chain of dialog steps. Each method builds one step view
 * model, hooks the step's events to the methods for the next steps, and passes the step to the
 * task runner, so control moves only when a step raises an event. A run starts by asking the
 * server for its installed keys and may resume a saved offline soft-key session. It then picks a
 * key and an activation mode, checks the activation service, gets license bytes online or from
 * files, and installs them. Two pieces of state are shared between steps: the key list in
 * _licenseKeys and the offline soft-key progress in _licInstallState, which is saved per server
 * address and port so that the offline flow can resume later. Finishing paths end in the success
 * step or the error step, which forward to InstallationSuccess or InstallationFailed.
 */
using Gardalor.ClientServer.LicenseInstall;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Configurator.LicenseInstall
{
    internal class LicenseInstallerWizard
    {
        private readonly IActivationServiceProvider _activationServiceProvider;
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;
        private readonly string _serverIp;
        private readonly int _serverPort;

        /// <summary>
        /// This runner is the only channel through which steps are shown, and every stage method
        /// ends by passing it exactly one step.
        /// </summary>
        private readonly ILicenseInstallTaskRunner _licenseInstallTaskRunner;

        /// <summary>
        /// Both events are forwarded through the final steps in SuccessInstallation and
        /// FailedInstallation, so handlers must be attached before those steps are built.
        /// </summary>
        public event Action InstallationSuccess;
        public event Action InstallationFailed;

        /// <summary>
        /// Stays null until the first key search succeeds. ShowVeryFirstStage and SoftKeyWizard
        /// read it, so they can only run after a successful search.
        /// </summary>
        private List<LicenseKeyInfo> _licenseKeys;

        /// <summary>
        /// Holds the saved stage, the activation code and the C2V path for the offline soft-key
        /// flow. It is set on resume, on a restart from the beginning, or when the offline soft-key
        /// path starts, and the offline methods assume it is already set.
        /// </summary>
        private LicInstallState _licInstallState;

        /// <summary>
        /// serverIp and serverPort are stored as given and used as the key for loading, creating
        /// and clearing the saved install state.
        /// </summary>
        public LicenseInstallerWizard(ILicenseInstallTaskRunner licenseInstallTaskRunner,
            IActivationServiceProvider activationServiceProvider, 
            IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider,
            string serverIp, int serverPort)
        {
            if (licenseInstallTaskRunner == null) 
                throw new ArgumentNullException("licenseInstallTaskRunner");
            if (activationServiceProvider == null) 
                throw new ArgumentNullException("activationServiceProvider");
            if (serverLicenseKeysInfoProvider == null)
                throw new ArgumentNullException("serverLicenseKeysInfoProvider");
 
            _licenseInstallTaskRunner = licenseInstallTaskRunner;

            _activationServiceProvider = activationServiceProvider;
            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;
            _serverIp = serverIp;
            _serverPort = serverPort;
        }

        /// <summary>
        /// Always begins with a fresh server search; saved progress is checked only after that
        /// search succeeds.
        /// </summary>
        public void StartInstallation()
        {
            InitialSearchForInstalledKeys();
        }

        /// <summary>
        /// Continuing adopts the loaded state. Restarting replaces it in memory with a new state
        /// for the same server and goes to key selection.
        /// </summary>
        private void ChoiceContinueOrStartFromBeginning(LicInstallState curSavedData)
        {
            var choiceContinueOrStartFromBeginningVm = new ChoiceContinueOrStartFromBeginningVm();
            choiceContinueOrStartFromBeginningVm.ShouldContinue += (shouldContinue) =>
            {
                if (shouldContinue)
                {
                    _licInstallState = curSavedData;
                    StartFromSavedPoint();
                }
                else
                {
                    _licInstallState = LicInstallState.CreateNew(_serverIp, _serverPort);
                    ShowVeryFirstStage();
                }
            };
            _licenseInstallTaskRunner.RunTask(choiceContinueOrStartFromBeginningVm);
        }

        /// <summary>
        /// Maps the saved stage to its offline soft-key step. Any other stage reruns the search,
        /// which leads back to the continue-or-restart question if the saved state still loads.
        /// </summary>
        private void StartFromSavedPoint()
        {
            switch (_licInstallState.CurrentStage)
            {
                case LicInstallStages.EnterActivationCode:
                    {
                        SoftKeyOffline_EnterActivationCodeForOfflineInstall();
                        break;
                    }
                case LicInstallStages.GenerateC2V:
                    {
                        SoftKeyOffline_GenerateC2V();
                        break;
                    }
                case LicInstallStages.OpenKey:
                    {
                        SoftKeyOffline_OpenKey();
                        break;
                    }
                default:
                    {
                        InitialSearchForInstalledKeys();
                        break;
                    }
            }
        }

        /// <summary>
        /// Many steps use this as their Back target, so going back restarts from the server query
        /// and refreshes _licenseKeys. Each search failure is mapped to its own error code.
        /// </summary>
        private void InitialSearchForInstalledKeys()
        {
            var searcherVm = new AvailableKeysSearcherVm(_serverLicenseKeysInfoProvider);
            searcherVm.VideoServerUnavailable += () => FailedInstallation(LicenseInstallErrors.VideoServerUnavailable);
            searcherVm.VideoServerNotSupportOnlineActivation += () => FailedInstallation(LicenseInstallErrors.VideoServerNotSupportOnlineActivation);
            searcherVm.VideoServerAvailableKeysError += () => FailedInstallation(LicenseInstallErrors.VideoServerNotReceivedAvailableLicenses);
            searcherVm.Success += AvailableKeysSearcherVmOnSuccess;

            _licenseInstallTaskRunner.RunTask(searcherVm);
        }

        private void AvailableKeysSearcherVmOnSuccess(List<LicenseKeyInfo> licenseKeys)
        {
            // The keys must be stored before branching, because both the fresh path and the
            // resumed path can reach methods that read _licenseKeys.
            _licenseKeys = licenseKeys;

            var curSavedData = LicInstallState.Load(_serverIp, _serverPort);
            if (curSavedData != null)
            {
                ChoiceContinueOrStartFromBeginning(curSavedData);
            }
            else
            {
                ShowVeryFirstStage();
            }
        }

        /// <summary>
        /// Proposes a default key in priority order: an activated USB key, then an activated soft
        /// key, then a non-activated USB key, then a non-activated soft key. A non-activated key is
        /// proposed only if it is the sole key in the list. For example, a list with one
        /// non-activated USB key and one non-activated soft key has a count of 2, so both later
        /// branches are skipped and the user goes straight to manual selection. An empty list does
        /// the same.
        /// </summary>
        private void ShowVeryFirstStage()
        {
            var usbKeyActivated = _licenseKeys.FirstOrDefault(key => key.IsActivated && key.LicenseKeyType == LicenseKeyTypes.UsbKey);
            if (usbKeyActivated != null)
            {
                var userChoice = new ChoiceDefaultOrAlternativeVm(ChoiceDefaultOrAlternativeVm.DialogTypes.FoundUsbKeyActivated,
                    usbKeyActivated.Id);
                // Accepting the default goes to the online availability check for that key, even
                // when it is already activated.
                userChoice.SelectedDefault += () => CheckCanActivateOnline(usbKeyActivated);
                userChoice.SelectedAlternative += SelectUsbOrSoftKey;
                userChoice.Back += InitialSearchForInstalledKeys;
                _licenseInstallTaskRunner.RunTask(userChoice);
                return;
            }

            var softKeyActivated = _licenseKeys.FirstOrDefault(key => key.IsActivated && key.LicenseKeyType == LicenseKeyTypes.SoftKey);
            if (softKeyActivated != null)
            {
                var userChoice = new ChoiceDefaultOrAlternativeVm(ChoiceDefaultOrAlternativeVm.DialogTypes.FoundSoftKeyActivated,
                    softKeyActivated.Id);
                userChoice.SelectedDefault += () => CheckCanActivateOnline(softKeyActivated);
                userChoice.SelectedAlternative += SelectUsbOrSoftKey;
                userChoice.Back += InitialSearchForInstalledKeys;
                _licenseInstallTaskRunner.RunTask(userChoice);
                return;
            }

            var usbKeyNonActivated = _licenseKeys.FirstOrDefault(key => key.LicenseKeyType == LicenseKeyTypes.UsbKey);
            if (usbKeyNonActivated != null && _licenseKeys.Count == 1)
            {
                var userChoice = new ChoiceDefaultOrAlternativeVm(ChoiceDefaultOrAlternativeVm.DialogTypes.FoundUsbKeyNonActivated,
                    usbKeyNonActivated.Id);
                userChoice.SelectedDefault += () => CheckCanActivateOnline(usbKeyNonActivated);
                userChoice.SelectedAlternative += SelectUsbOrSoftKey;
                userChoice.Back += InitialSearchForInstalledKeys;
                _licenseInstallTaskRunner.RunTask(userChoice);
                return;
            }

            var softKeyNonActivated = _licenseKeys.FirstOrDefault(key => key.LicenseKeyType == LicenseKeyTypes.SoftKey);
            if (softKeyNonActivated != null && _licenseKeys.Count == 1)
            {
                var userChoice = new ChoiceDefaultOrAlternativeVm(ChoiceDefaultOrAlternativeVm.DialogTypes.FoundSoftKeyNonActivated,
                    softKeyNonActivated.Id);
                userChoice.SelectedDefault += () => CheckCanActivateOnline(softKeyNonActivated);
                userChoice.SelectedAlternative += SelectUsbOrSoftKey;
                userChoice.Back += InitialSearchForInstalledKeys;
                _licenseInstallTaskRunner.RunTask(userChoice);
                return;
            }

            SelectUsbOrSoftKey();
        }

        /// <summary>
        /// Manual choice of key type. The offline checkbox is read when the type is chosen, and it
        /// forces offline activation and skips the online check.
        /// </summary>
        private void SelectUsbOrSoftKey()
        {
            var usbOrSoftKeyChoiceVm = new ChoiceUsbOrSoftKeyVm();
            usbOrSoftKeyChoiceVm.SelectedKeyType += keyType =>
            {
                bool forcedOfflineMode = usbOrSoftKeyChoiceVm.IsOfflineModeSelected;

                switch (keyType)
                {
                    case LicenseKeyTypes.UsbKey:
                        {
                            UsbKeyWizard(forcedOfflineMode);
                            break;
                        }
                    case LicenseKeyTypes.SoftKey:
                        {
                            SoftKeyWizard(forcedOfflineMode);
                            break;
                        }
                }
            };
            usbOrSoftKeyChoiceVm.Back += InitialSearchForInstalledKeys;
            _licenseInstallTaskRunner.RunTask(usbOrSoftKeyChoiceVm);
        }

        /// <summary>
        /// Uses the first soft key the server reports, or the EmptySoftLicense placeholder when
        /// there is none. Online activation later recognises the placeholder by its Id and asks for
        /// an activation code.
        /// </summary>
        private void SoftKeyWizard(bool forcedOfflineMode)
        {
            var licenseKey = _licenseKeys.FirstOrDefault(key => key.LicenseKeyType == LicenseKeyTypes.SoftKey) ??
                        LicenseKeyInfo.EmptySoftLicense;
            if (forcedOfflineMode)
            {
                ActivateConcreteKeyWizard(licenseKey, ActivationTypes.Offline);
            }
            else
            {
                CheckCanActivateOnline(licenseKey);
            }
        }

        /// <summary>
        /// USB keys are chosen in a separate selector. Its Back returns to the key-type choice, not
        /// to the search.
        /// </summary>
        private void UsbKeyWizard(bool forcedOfflineMode)
        {
            var vm = new UsbKeysAvailableSelectorVm(_serverLicenseKeysInfoProvider);
            vm.Success += (keyInfo) =>
            {
                if (forcedOfflineMode)
                    ActivateConcreteKeyWizard(keyInfo, ActivationTypes.Offline);
                else
                    CheckCanActivateOnline(keyInfo);
            };
            vm.Back += SelectUsbOrSoftKey;

            _licenseInstallTaskRunner.RunTask(vm);
        }

        private void SelectOnlineOrOffline(LicenseKeyInfo keyInfo, Action backStage)
        {
            var usbOrSoftKeyChoiceVm = new ChoiceOnlineOrOfflineVm();
            usbOrSoftKeyChoiceVm.SelectedOnlineOrOfflineMode += (activationType) =>
            {
                if (activationType == ActivationTypes.Online)
                {
                    CheckCanActivateOnline(keyInfo);
                }
                else
                {
                    ActivateConcreteKeyWizard(keyInfo, ActivationTypes.Offline);
                }
            };
            usbOrSoftKeyChoiceVm.Back += backStage;
            _licenseInstallTaskRunner.RunTask(usbOrSoftKeyChoiceVm);
        }

        /// <summary>
        /// An available service goes straight to online activation. An unavailable one offers a
        /// retry or a switch to offline mode.
        /// </summary>
        private void CheckCanActivateOnline(LicenseKeyInfo keyInfo)
        {
            var vm = new ActivationServerAvailabilityCheckerVm(_activationServiceProvider);
            
            vm.ActivationServiceAvailable += () => ActivateConcreteKeyWizard(keyInfo, ActivationTypes.Online);
            vm.ActivationServiceUnavailable += () =>ChoiceTryOnlineAgainOrOfflineVm(keyInfo);

            _licenseInstallTaskRunner.RunTask(vm);
        }

        /// <summary>
        /// A retry calls CheckCanActivateOnline again, so the check can repeat until the user picks
        /// offline or goes back to the search.
        /// </summary>
        private void ChoiceTryOnlineAgainOrOfflineVm(LicenseKeyInfo keyInfo)
        {
            var vm = new ChoiceTryOnlineAgainOrOfflineVm();
            vm.Back += InitialSearchForInstalledKeys;
            vm.SelectedTryOnlineAgain += () => CheckCanActivateOnline(keyInfo);
            vm.SelectedOffline += () => ActivateConcreteKeyWizard(keyInfo, ActivationTypes.Offline);

            _licenseInstallTaskRunner.RunTask(vm);
        }

        /// <summary>
        /// Decides how the license bytes are obtained, based on key type and activation mode.
        /// </summary>
        private void ActivateConcreteKeyWizard(LicenseKeyInfo keyInfo, ActivationTypes activationType)
        {
            // Only the offline soft-key flow uses saved state. Starting any other path discards a
            // resumable offline session for this server.
            if (keyInfo.LicenseKeyType != LicenseKeyTypes.SoftKey || activationType != ActivationTypes.Offline)
            {
                LicInstallState.Clear(_serverIp, _serverPort);
            }

            if (keyInfo.LicenseKeyType == LicenseKeyTypes.UsbKey)
            {
                // The USB key Id is parsed as hexadecimal. For example, "1A2B" becomes 0x1A2B =
                // 6699. An Id that is not hex throws from uint.Parse.
                var usbKeyInfo = new UsbKeyInfo(uint.Parse(keyInfo.Id, System.Globalization.NumberStyles.HexNumber));
                if (activationType == ActivationTypes.Offline)
                {
                    UsbKeyOffline_ReceiveLicense(usbKeyInfo);
                }
                else
                {
                    UsbKeyOnline_ReceiveLicense(usbKeyInfo, keyInfo);
                }
            }
            else
            {
                if (activationType == ActivationTypes.Offline)
                {
                    // A new offline soft-key run always starts from a fresh state. The first
                    // offline step saves it, overwriting any previous session.
                    _licInstallState = LicInstallState.CreateNew(_serverIp, _serverPort);
                    SoftKeyOffline_EnterActivationCodeForOfflineInstall();
                }
                else
                {
                    // The placeholder has no activated key behind it, so an activation code must
                    // be entered first. Activating that code then yields the SoftKeyInfo used to
                    // fetch the license.
                    if (keyInfo.Id == LicenseKeyInfo.EmptySoftLicense.Id)
                    {
                        SoftKeyOnline_EnterActivationCodeForOnlineInstall();
                    }
                    else
                    {
                        // Soft key Ids are parsed as decimal, unlike USB key Ids.
                        var softKeyInfo = new SoftKeyInfo(ulong.Parse(keyInfo.Id));
                        SoftKeyOnline_ReceiveLicense(softKeyInfo);
                    }
                }
            }
        }

        private void SoftKeyOnline_ActivateLicense(Guid activationCode)
        {
            var activatorVm = new SoftKeyOlineLicenseActivatorVm(activationCode, _activationServiceProvider, _serverLicenseKeysInfoProvider);
            // On success, activation hands the new SoftKeyInfo straight to the same license
            // download used for already-known soft keys.
            activatorVm.SuccessActivated += SoftKeyOnline_ReceiveLicense;
            activatorVm.Failed += () => FailedInstallation(LicenseInstallErrors.SoftKeyOnlineErrorWhenActivation);
            _licenseInstallTaskRunner.RunTask(activatorVm);
        }

        private void SoftKeyOnline_ReceiveLicense(SoftKeyInfo softKeyInfo)
        {
            var licenseVm = new SoftKeyOnlineLicenseReceiverVm(softKeyInfo, _activationServiceProvider);
            // The online and offline soft-key flows both install through SoftKey_InstallLicense.
            licenseVm.Success += SoftKey_InstallLicense;
            licenseVm.Failed += () => FailedInstallation(LicenseInstallErrors.SoftKeyOnlineErrorWhenReceivedLicense);
            _licenseInstallTaskRunner.RunTask(licenseVm);
        }

        private void UsbKeyOnline_ReceiveLicense(UsbKeyInfo usbKeyInfo, LicenseKeyInfo licenseKeyInfo)
        {
            var licenseVm = new UsbKeyOnlineLicenseReceiverVm(usbKeyInfo, _activationServiceProvider);
            licenseVm.Success += UsbKeyOnline_InstallLicense;
            // The original LicenseKeyInfo is captured so that a failure can offer a retry for the
            // same key.
            licenseVm.Failed += ()=> LicenseReceiverUsbKeyOnlineVmFailed(licenseKeyInfo);
            _licenseInstallTaskRunner.RunTask(licenseVm);
        }

        /// <summary>
        /// The service is pinged again to classify the failure. If it is unreachable, the user can
        /// retry or go offline. If it responds, the failure is not about connectivity and is
        /// reported as an error.
        /// </summary>
        private void LicenseReceiverUsbKeyOnlineVmFailed(LicenseKeyInfo keyInfo)
        {
            if (_activationServiceProvider.PingActivationService() == false)
            {
                ChoiceTryOnlineAgainOrOfflineVm(keyInfo);
            }
            else
            {
                FailedInstallation(LicenseInstallErrors.UsbKeyOnlineErrorWhenReceivedLicense);
            }
        }

        private void SoftKeyOffline_EnterActivationCodeForOfflineInstall()
        {
            // The entry field is seeded with the saved code, so a resumed session shows the code
            // entered earlier.
            var activationCodeEntererVm = new SoftKeyActivationCodeEntererVm(_licInstallState.ActivationCode);
            activationCodeEntererVm.Success += (activationCode) =>
            {
                // A request file made for a different activation code no longer applies, so the
                // saved C2V path is cleared when the code changes.
                if (activationCode != _licInstallState.ActivationCode)
                {
                    _licInstallState.C2VFilePath = string.Empty;
                }

                _licInstallState.ActivationCode = activationCode;
                // The next stage is saved before moving on, so closing the wizard after this point
                // resumes at C2V generation.
                _licInstallState.CurrentStage = LicInstallStages.GenerateC2V;
                _licInstallState.Save();

                SoftKeyOffline_GenerateC2V();
            };
            activationCodeEntererVm.Back += () =>
            {
                // Going back abandons the offline session entirely, not just this step.
                LicInstallState.Clear(_serverIp, _serverPort);
                SelectUsbOrSoftKey();
            };

            // The stage is saved before the step is shown, so closing the wizard here resumes at
            // code entry.
            _licInstallState.CurrentStage = LicInstallStages.EnterActivationCode;
            _licInstallState.Save();
            _licenseInstallTaskRunner.RunTask(activationCodeEntererVm);
        }

        /// <summary>
        /// The online code entry starts empty and is never saved. Its Back reruns the search.
        /// </summary>
        private void SoftKeyOnline_EnterActivationCodeForOnlineInstall()
        {
            var activationCodeEntererVm = new SoftKeyActivationCodeEntererVm(Guid.Empty);
            activationCodeEntererVm.Success += SoftKeyOnline_ActivateLicense;
            activationCodeEntererVm.Back += InitialSearchForInstalledKeys;
            _licenseInstallTaskRunner.RunTask(activationCodeEntererVm);
        }

        private void SoftKeyOffline_GenerateC2V()
        {
            // Receives the saved code and any existing C2V path. Writing the file is delegated to
            // SaveC2VMethod, which is assigned below.
            var offlineGeneratorVm = new SoftKeyOfflineC2VGeneratorVm(_licInstallState.ActivationCode, 
                _licInstallState.C2VFilePath, _serverLicenseKeysInfoProvider);
            offlineGeneratorVm.FailedC2VGeneration += () => FailedInstallation(LicenseInstallErrors.SoftKeyOfflineErrorWhenC2VGeneration);
            offlineGeneratorVm.ErrorSavindToDriveC2V += () => FailedInstallation(LicenseInstallErrors.SoftKeyOfflineErrorWhenSavindToDriveC2V);
            offlineGeneratorVm.SaveC2VMethod = SaveC2VMethod;
            offlineGeneratorVm.SavedC2V += (c2VFilePath) =>
            {
                // The path and the OpenKey stage are persisted before continuing, so a resume
                // lands on opening the key file.
                _licInstallState.C2VFilePath = c2VFilePath;
                _licInstallState.CurrentStage = LicInstallStages.OpenKey;
                _licInstallState.Save();
                SoftKeyOffline_OpenKey();
            };
            // Back re-enters code entry, which saves its stage again as EnterActivationCode.
            offlineGeneratorVm.Back += SoftKeyOffline_EnterActivationCodeForOfflineInstall;
            _licenseInstallTaskRunner.RunTask(offlineGeneratorVm);
        }

        /// <summary>
        /// Asks the user where to save the request bytes, offering the activation code in "D"
        /// format as the file name. Returns the chosen path, or null when the dialog is cancelled
        /// or any exception occurs; exceptions are logged first.
        /// </summary>
        private string SaveC2VMethod(Guid activationCode, byte[] c2VBytes)
        {
            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    DefaultExt = string.Format("*.{0}", "McKeyRequest"),
                    FileName = activationCode.ToString("D"),
                    Filter =
                        Localization.Strings.Configurator.LicenseInstallWindow.SoftLicenceRequestDialogFilter +
                        string.Format("|*.{0}", "McKeyRequest")
                };
                if (saveFileDialog.ShowDialog() == true)
                {
                    System.IO.File.WriteAllBytes(saveFileDialog.FileName, c2VBytes);
                    return saveFileDialog.FileName;
                }
                return null;
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
                return null;
            }
        }

        private void SoftKeyOffline_OpenKey()
        {
            // Uses the saved C2V path, so a resumed session reopens at the request it produced.
            var openKeyVm = new SoftKeyOfflineOpenKeyFileVm(_licInstallState.C2VFilePath);
            openKeyVm.SoftKeyBytesLoaded  += SoftKey_InstallLicense;
            openKeyVm.Back += SoftKeyOffline_GenerateC2V;
            _licenseInstallTaskRunner.RunTask(openKeyVm);
        }

        private void UsbKeyOffline_ReceiveLicense(UsbKeyInfo usbKeyInfo)
        {
            var licenseReceiverVm = new UsbKeyOfflineLicenseReceiverVm(usbKeyInfo);
            // The bytes read from the license file go to the same installer as the online USB
            // path.
            licenseReceiverVm.SuccessReceivedLicenseBytes += UsbKeyOnline_InstallLicense;
            licenseReceiverVm.LicenceFileNotMatchUsbId += () => FailedInstallation(LicenseInstallErrors.LicenceFileNotMatchUsbId);
            licenseReceiverVm.Back += InitialSearchForInstalledKeys;
            _licenseInstallTaskRunner.RunTask(licenseReceiverVm);
        }

        private void SoftKey_InstallLicense(byte[] softKeyLicenseBytes)
        {
            // A detected clone and a general install failure are reported with separate error
            // codes.
            var installerVm = new SoftKeyInstallerVm(softKeyLicenseBytes, _serverLicenseKeysInfoProvider);
            installerVm.SuccessInstalled += SuccessInstallation;
            installerVm.CloneDetected += () => FailedInstallation(LicenseInstallErrors.SoftKeyCloneDetectedWhenInstall);
            installerVm.Failed += () => FailedInstallation(LicenseInstallErrors.SoftKeyErrorWhenInstall);
            _licenseInstallTaskRunner.RunTask(installerVm);
        }

        private void UsbKeyOnline_InstallLicense(byte[] usbKeyLicenseBytes)
        {
            var installerVm = new UsbKeyOnlineInstallerVm(usbKeyLicenseBytes, _serverLicenseKeysInfoProvider);
            installerVm.SuccessInstalled += SuccessInstallation;
            installerVm.Failed += () => FailedInstallation(LicenseInstallErrors.UsbKeyErrorWhenInstall);
            _licenseInstallTaskRunner.RunTask(installerVm);
        }

        private void SuccessInstallation()
        {
            var successFinishedVm = new SuccessFinishedVm();
            // += copies the handlers subscribed to InstallationSuccess at this moment. If there
            // are none, nothing is added.
            successFinishedVm.Success += InstallationSuccess;
            // Saved state is cleared before the final step is shown, so a finished install is
            // never offered for resuming.
            LicInstallState.Clear(_serverIp, _serverPort);
            _licenseInstallTaskRunner.RunTask(successFinishedVm);
        }

        /// <summary>
        /// Saved state is kept here, so an offline soft-key session can still be resumed after an
        /// error. Back reruns the search, while confirming forwards InstallationFailed using the
        /// handlers subscribed at this moment.
        /// </summary>
        private void FailedInstallation(LicenseInstallErrors licenseInstallErrors)
        {
            var errorOccuredVm = new ErrorOccuredVm(licenseInstallErrors);
            errorOccuredVm.Success += InstallationFailed;
            errorOccuredVm.Back += InitialSearchForInstalledKeys;
            _licenseInstallTaskRunner.RunTask(errorOccuredVm);
        }
    }
}
