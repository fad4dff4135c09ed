/*
 * Wizard step that checks whether the activation server answers and reports the result through one
 * of two events. Run starts a long-running background task that calls the provider's ping. A
 * continuation, posted back to the thread that called Run, then raises ActivationServiceAvailable
 * or ActivationServiceUnavailable. Dispose drops the subscribers, so a ping that finishes later
 * raises nothing.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Шаг проверки доступности сервера активации
    /// </summary>
    internal class ActivationServerAvailabilityCheckerVm : LicenseInstallStepVm
    {
        #region Events

        public event Action ActivationServiceAvailable;
        public event Action ActivationServiceUnavailable;

        #endregion

        #region Fields

        private readonly IActivationServiceProvider _activationServiceProvider;

        #endregion

        #region Constructors

        public ActivationServerAvailabilityCheckerVm(IActivationServiceProvider activationServiceProvider)
        {
            if (activationServiceProvider == null)
            {
                throw new ArgumentNullException("activationServiceProvider");
            }
            _activationServiceProvider = activationServiceProvider;
        }

        #endregion

        #region Public methods

        public override void Dispose()
        {
            ActivationServiceAvailable = null;
            ActivationServiceUnavailable = null;
        }

        public override void Run()
        {
            base.Run();
            PingActivationServiceAsync();
        }

        #endregion

        #region Private methods

        private void PingActivationServiceAsync()
        {
            var task = new Task<bool>(PingActivationServiceAction, TaskCreationOptions.LongRunning);
            // FromCurrentSynchronizationContext captures the calling thread's context, so Run has
            // to be called from a thread that has one, such as the UI thread. Both events are then
            // raised on that thread. The continuation is attached before the task is started.
            task.ContinueWith(PingActivationServiceContinuation, TaskScheduler.FromCurrentSynchronizationContext());
            // The ping itself runs on the default pool scheduler as a long-running task, off the
            // calling thread.
            task.Start(TaskScheduler.Default);
        }

        /// <summary>
        /// Делает: Пингует сервер лицензий.
        /// </summary>
        private bool PingActivationServiceAction()
        {
            var stopwatch = Stopwatch.StartNew();
            var result = false;
            try
            {
                result = _activationServiceProvider.PingActivationService();
                return result;
            }
            finally
            {
                // A failed ping that took under 1500 ms makes the worker sleep a further full 1500
                // ms before returning or rethrowing. A failure is a false result, or an exception,
                // which leaves result false. For example, a failure after 200 ms is reported after
                // about 1700 ms. A successful ping is never delayed.
                var noFailResult = !result;
                var waitRequired = stopwatch.ElapsedMilliseconds < 1500;
                if (noFailResult && waitRequired)
                {
                    Thread.Sleep(1500);
                }
            }
        }

        private static bool IsCtrlKeyPressed
        {
            get { return Control.ModifierKeys.HasFlag(Keys.Control); }
        }

        private void PingActivationServiceContinuation(Task<bool> task)
        {
            // A thrown exception, cancellation or a false result all count as unavailable. Result
            // is read only after the faulted and cancelled checks, so reading it here does not
            // rethrow.
            if (task.IsFaulted || task.IsCanceled || !task.Result)
            {
                ActivationServiceUnavailable?.Invoke();
                return;
            }

            ActivationServiceAvailable?.Invoke();
        }

        #endregion
    }
}
