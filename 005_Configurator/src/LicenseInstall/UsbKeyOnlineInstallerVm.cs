/*
 * Installs a USB-key licence on the server as one install step. Run sends the bytes on a
 * background task and raises SuccessInstalled or Failed on the synchronization context that was
 * current during Run.
 */
namespace Configurator.LicenseInstall
{
    using System;
	using System.Threading.Tasks;

    internal class UsbKeyOnlineInstallerVm : LicenseInstallStepVm
    {
        private readonly byte[] _usbKeyLicenseBytes;
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;

        public Action SuccessInstalled;
        public Action Failed;
       
        public UsbKeyOnlineInstallerVm(byte[] usbKeyLicenseBytes, IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider)
        {
            if (usbKeyLicenseBytes == null)
            {
                throw new ArgumentNullException("usbKeyLicenseBytes");
            }

            _usbKeyLicenseBytes = usbKeyLicenseBytes;
            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;
        }

        public override void Dispose()
        {
            SuccessInstalled = null;
            Failed = null;
        }

        public override void Run()
        {
            base.Run();

            // The background action sends the licence through InstallUsbKeyLicence. The task runs
            // on the default scheduler, while the continuation attached before Start runs on the
            // captured context.
            var task = new Task(InstallSoftKeyAction, TaskCreationOptions.LongRunning);
            task.ContinueWith(InstallSoftKeyContinuation, TaskScheduler.FromCurrentSynchronizationContext());
            task.Start(TaskScheduler.Default);
        }

        private void InstallSoftKeyAction()
        {
            _serverLicenseKeysInfoProvider.InstallUsbKeyLicence(_usbKeyLicenseBytes);
        }

        private void InstallSoftKeyContinuation(Task t)
        {
            // There is no clone check here, unlike the soft-key installer: any fault or
            // cancellation raises Failed.
            if (t.IsFaulted || t.IsCanceled)
            {
                if (Failed != null)
                {
                    Failed();
                }

                return;
            }

            if (SuccessInstalled != null)
            {
                SuccessInstalled();
            }
        }
    }
}
