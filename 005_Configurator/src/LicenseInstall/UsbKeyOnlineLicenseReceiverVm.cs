/*
 * Fetches a USB-key licence for one key from the activation service as one install step. Run calls
 * the service on a background task. On the synchronization context current during Run, it passes
 * the bytes to Success or calls Failed.
 */
namespace Configurator.LicenseInstall
{
    using System;
    using System.Threading.Tasks;

    internal class UsbKeyOnlineLicenseReceiverVm : LicenseInstallStepVm
    {
        private readonly UsbKeyInfo _usbKeyInfo;
        private readonly IActivationServiceProvider _activationServiceProvider;

        public Action<byte[]> Success;
        public Action Failed;

        public UsbKeyOnlineLicenseReceiverVm(UsbKeyInfo usbKeyInfo, IActivationServiceProvider activationServiceProvider)
        {
            if (usbKeyInfo == null)
            {
                throw new ArgumentNullException("usbKeyInfo");
            }

            if (activationServiceProvider == null)
            {
                throw new ArgumentNullException("activationServiceProvider");
            }

            _usbKeyInfo = usbKeyInfo; 
            _activationServiceProvider = activationServiceProvider;
        }

        public override void Dispose()
        {
            Success = null;
            Failed = null;
        }

        public override void Run()
        {
            base.Run();

            // FromCurrentSynchronizationContext needs a current context, so Run must be called on
            // a thread that has one, such as the UI thread; the handlers then run on that thread.
            var task = new Task<byte[]>(GetUsbLicenceKeyAction, TaskCreationOptions.LongRunning);
            task.ContinueWith(GetUsbLicenseKeyContinuation, TaskScheduler.FromCurrentSynchronizationContext());
            task.Start(TaskScheduler.Default);
        }

        private byte[] GetUsbLicenceKeyAction()
        {
            return _activationServiceProvider.GetUsbKeyLicenseBytes(_usbKeyInfo);
        }

        private void GetUsbLicenseKeyContinuation(Task<byte[]> t)
        {
            // Failed covers faults, cancellation and a null result. t.Result is read only after
            // both flags are false, so it does not throw here.
            if (t.IsFaulted || t.IsCanceled || t.Result == null)
            {
                if (Failed != null)
                {
                    Failed();
                }

                return;
            }

            if (Success != null)
            {
                Success(t.Result);
            }
        }
    }
}
