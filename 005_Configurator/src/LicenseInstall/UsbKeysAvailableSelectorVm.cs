/*
 * View model for the step that lists the USB license keys the server reports and lets the user
 * pick one. Run and RefreshCommand both go through RefreshAvailableLicenseKeysAsync. That method
 * clears the list and blocks Back, fetches all key infos on a worker task, and then, on the
 * calling synchronization context, adds only the keys of type UsbKey, restores Back and selects
 * the first. Setting SelectedLicenseKeyInfo drives CanNext, and GoNext raises Success with the
 * selection.
 */
using Gardalor.ClientServer.LicenseInstall;
using Gardalor.GUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Configurator.LicenseInstall
{
    internal class UsbKeysAvailableSelectorVm : LicenseInstallStepVm
    {
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;

        public UsbKeysAvailableSelectorVm(IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider)
        {
            if (serverLicenseKeysInfoProvider == null)
            {
                throw new ArgumentNullException("serverLicenseKeysInfoProvider");
            }

            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;

            // The collection instance is created here and afterwards only cleared and refilled, so
            // bindings to it stay attached across refreshes.
            AvailableUsbKeys = new ObservableCollection<LicenseKeyInfo>();
            RefreshCommand = new RelayCommand(o =>
            {
                RefreshAvailableLicenseKeysAsync();
            });
        }

        public event Action<LicenseKeyInfo> Success;

        public ObservableCollection<LicenseKeyInfo> AvailableUsbKeys
        {
            get
            {
                return NotifyPropertyGet(() => AvailableUsbKeys);
            }

            private set
            {
                NotifyPropertySet(() => AvailableUsbKeys, value);
            }
        }

        public LicenseKeyInfo SelectedLicenseKeyInfo
        {
            get
            {
                return NotifyPropertyGet(() => SelectedLicenseKeyInfo);
            }

            set
            {
                NotifyPropertySet(() => SelectedLicenseKeyInfo, value);
                // Next follows the selection: null disables it, and any key enables it.
                CanNext = value != null;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return NotifyPropertyGet(() => RefreshCommand);
            }

            set
            {
                NotifyPropertySet(() => RefreshCommand, value);
            }
        }

        public bool IsAvailableUsbKeysReady
        {
            get
            {
                return NotifyPropertyGet(() => IsAvailableUsbKeysReady);
            }

            private set
            {
                NotifyPropertySet(() => IsAvailableUsbKeysReady, value);
            }
        }

        public override void Dispose()
        {
            Success = null;
            Back = null;
        }

        public override void Run()
        {
            base.Run();
            RefreshAvailableLicenseKeysAsync();
        }

        public override void GoNext()
        {
            var info = SelectedLicenseKeyInfo;
            // Without a selection there is nothing to report, so Next does nothing.
            if (info == null)
            {
                return;
            }

            if (Success != null)
            {
                Success(info);
            }
        }

        public override void GoBack()
        {
            if (Back != null)
            {
                Back();
            }
        }

        public event Action Back;


        /// <summary>
        /// Resets the step to a loading state before the fetch. Back is disabled and the selection
        /// is cleared, which also disables Next until the continuation runs.
        /// </summary>
        private void RefreshAvailableLicenseKeysAsync()
        {
            IsAvailableUsbKeysReady = false;
            CanBack = false;
            AvailableUsbKeys.Clear();
            SelectedLicenseKeyInfo = null;

            var task = new Task<List<LicenseKeyInfo>>(GetAvailableLicenseKeys, TaskCreationOptions.LongRunning);
            // The continuation is attached before Start and runs on the current synchronization
            // context, so AvailableUsbKeys is filled on that context's thread, such as the UI
            // thread.
            task.ContinueWith(UpdateAvailableLicenseKeys, TaskScheduler.FromCurrentSynchronizationContext());
            task.Start(TaskScheduler.Default);
        }

        private List<LicenseKeyInfo> GetAvailableLicenseKeys()
        {
            return _serverLicenseKeysInfoProvider.GetAvailableLicenseKeysInfo();
        }

        private void UpdateAvailableLicenseKeys(Task<List<LicenseKeyInfo>> t)
        {
            // Result is read only after the fault and cancel checks; on failure the list simply
            // stays empty.
            if (!t.IsFaulted && !t.IsCanceled && t.Result != null)
            {
                // Other key types are dropped: for example, three reported keys of which two are
                // UsbKey give a list of two.
                var usbKeys = t.Result.Where(key => key.LicenseKeyType == LicenseKeyTypes.UsbKey);
                foreach (var usbKey in usbKeys)
                {
                    AvailableUsbKeys.Add(usbKey);
                }
            }

            // These lines run whether or not the fetch succeeded, so a failed fetch still takes
            // the step out of its loading state and restores Back.
            CanBack = true;
            IsAvailableUsbKeysReady = true;

            // Selects the first USB key, which enables Next, or null when none were found, which
            // keeps Next disabled.
            SelectedLicenseKeyInfo = AvailableUsbKeys.FirstOrDefault();
        }
    }
}
