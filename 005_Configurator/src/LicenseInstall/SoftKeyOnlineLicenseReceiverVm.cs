/*
 * Fetches a soft-key licence from the activation service as one install step. Run calls the
 * service on a background task. Back on the synchronization context captured in Run, it passes the
 * returned bytes to Success or calls Failed.
 */
namespace Configurator.LicenseInstall
{
    using System;
	using System.Threading.Tasks;

    internal class SoftKeyOnlineLicenseReceiverVm : LicenseInstallStepVm
    {
        private readonly SoftKeyInfo _softKeyInfo;
        private readonly IActivationServiceProvider _activationServiceProvider;

        /// <summary>
        /// These are public delegate fields, not events, so the owner assigns them directly and
        /// Dispose can clear them.
        /// </summary>
        public Action<byte[]> Success;
        public Action Failed;

        public SoftKeyOnlineLicenseReceiverVm(SoftKeyInfo softKeyInfo, IActivationServiceProvider activationServiceProvider)
        {
            if (softKeyInfo == null)
            {
                throw new ArgumentNullException("softKeyInfo");
            }

            if (activationServiceProvider == null)
            {
                throw new ArgumentNullException("activationServiceProvider");
            }

            _softKeyInfo = softKeyInfo;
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

            var task = new Task<byte[]>(ReceiveSoftLicenceKeyAction, TaskCreationOptions.LongRunning);
            task.ContinueWith(ReceiveSoftLicenceKeyContinuation, TaskScheduler.FromCurrentSynchronizationContext());
            task.Start(TaskScheduler.Default);
        }

        private byte[] ReceiveSoftLicenceKeyAction()
        {
            return _activationServiceProvider.GetSoftKeyLicenseBytes(_softKeyInfo);
        }

        private void ReceiveSoftLicenceKeyContinuation(Task<byte[]> t)
        {
            // The || stops before t.Result when the task faulted or was canceled, so reading
            // Result here does not rethrow. A null result also counts as a failure, while an empty
            // array goes to Success.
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
