/*
 * View model for the online soft-key activation step, which takes no user input. On a worker task,
 * Run reads the soft-key C2V bytes and sends them with the activation code to the activation
 * service. Then, on the calling synchronization context, it raises SuccessActivated with the
 * returned SoftKeyInfo, or Failed when the task faulted, was cancelled or returned null.
 */
using System;
using System.Threading.Tasks;

namespace Configurator.LicenseInstall
{
    internal class SoftKeyOlineLicenseActivatorVm : LicenseInstallStepVm
    {
        public Action<SoftKeyInfo> SuccessActivated;
        public Action Failed;

        private readonly Guid _activationCode;
        private readonly IActivationServiceProvider _activationServiceProvider;
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;

        public SoftKeyOlineLicenseActivatorVm(Guid activationCode, IActivationServiceProvider activationServiceProvider, IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider)
        {
            // Both providers are required; the activation code is a Guid value and needs no null
            // check.
            if (activationServiceProvider == null)
            {
                throw new ArgumentNullException("activationServiceProvider");
            }

            if (serverLicenseKeysInfoProvider == null)
            {
                throw new ArgumentNullException("serverLicenseKeysInfoProvider");
            }

            _activationCode = activationCode;
            _activationServiceProvider = activationServiceProvider;
            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;
        }

        public override void Dispose()
        {
            // After Dispose, an activation still in progress completes silently, because the
            // continuation finds both handlers null.
            SuccessActivated = null;
            Failed = null;
        }

        public override void Run()
        {
            base.Run();
            var activationTask = new Task<SoftKeyInfo>(ActivateSoftLicenceKeyAction, TaskCreationOptions.LongRunning);
            // The continuation is bound to the synchronization context current at Run, so Run must
            // be called where one exists, such as the UI thread.
            activationTask.ContinueWith(ActivateSoftLicenceKeyContinuation, TaskScheduler.FromCurrentSynchronizationContext());
            activationTask.Start(TaskScheduler.Default);
        }

        private SoftKeyInfo ActivateSoftLicenceKeyAction()
        {
            // Both calls run on the worker task, so an exception from either one faults the task
            // and leads to Failed.
            var softKeyC2VBytes = _serverLicenseKeysInfoProvider.GetSoftKeyC2VBytes();
            return _activationServiceProvider.ActivateSoftKey(_activationCode, softKeyC2VBytes);
        }

        private void ActivateSoftLicenceKeyContinuation(Task<SoftKeyInfo> t)
        {
            // Result is read only after the fault and cancel checks have passed.
            if (t.IsFaulted || t.IsCanceled || t.Result == null)
            {
                if (Failed != null)
                {
                    Failed();
                }
                return;
            }

            if (SuccessActivated != null)
            {
                SuccessActivated(t.Result);
            }
        }
    }
}
