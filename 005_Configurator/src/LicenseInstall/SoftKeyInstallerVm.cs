/*
 * Installs a soft-key licence on the server as one install step. Run starts the install on a
 * background task and reports the outcome on the synchronization context that was current during
 * Run. It raises at most one of SuccessInstalled, CloneDetected or Failed, and none when no
 * handler is attached.
 */
namespace Configurator.LicenseInstall
{
    using System;
    using System.Linq;
	using System.Threading.Tasks;

    internal class SoftKeyInstallerVm : LicenseInstallStepVm
    {
        /// <summary>
        /// Marker text searched for in exception messages to tell a clone report apart from other
        /// failures.
        /// </summary>
        public const string CloneDetectedStr = "CloneDetected";
        private readonly byte[] _softKeyLicenseBytes;
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;

        public event Action SuccessInstalled;
        public event Action Failed;
        public event Action CloneDetected;

        public SoftKeyInstallerVm(byte[] softKeyLicenseBytes, IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider)
        {
            if (softKeyLicenseBytes == null)
            {
                throw new ArgumentNullException("softKeyLicenseBytes");
            }

            if (serverLicenseKeysInfoProvider == null)
            {
                throw new ArgumentNullException("serverLicenseKeysInfoProvider");
            }

            _softKeyLicenseBytes = softKeyLicenseBytes;
            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;
        }

        public override void Dispose()
        {
            // Dropping all handlers means a task that finishes after disposal reports to nobody.
            SuccessInstalled = null;
            Failed = null;
            CloneDetected = null;
        }

        public override void Run()
        {
            base.Run();
            // LongRunning hints that the blocking server call should get a dedicated thread. The
            // continuation's scheduler comes from the context current during Run, so Run needs a
            // current synchronization context such as the UI thread's. Without one,
            // FromCurrentSynchronizationContext throws InvalidOperationException.
            var task = new Task(InstallSoftKeyAction, TaskCreationOptions.LongRunning);
            task.ContinueWith(InstallSoftKeyContinuation, TaskScheduler.FromCurrentSynchronizationContext());
            task.Start(TaskScheduler.Default);
        }

        private void InstallSoftKeyAction()
        {
            _serverLicenseKeysInfoProvider.InstallSoftKeyLicense(_softKeyLicenseBytes);
        }

        private void InstallSoftKeyContinuation(Task t)
        {
            if (t.IsFaulted || t.IsCanceled)
            {
                if (t.IsFaulted && t.Exception != null)
                {
                    // A fault counts as a clone if any inner exception's message contains
                    // CloneDetected, or the message of that exception's own inner exception does;
                    // the match is case-sensitive. For example, a fault whose message contains
                    // CloneDetected raises CloneDetected and skips Failed.
                    if (t.Exception.InnerExceptions.Any(ex => ex.Message.Contains(CloneDetectedStr) || (ex.InnerException?.Message.Contains(CloneDetectedStr) ?? false)))
                    {
                        if (CloneDetected != null)
                        {
                            CloneDetected();
                        }

                        return;
                    }
                }
                
                // Cancellation and every other fault end here.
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
