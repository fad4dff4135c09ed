/*
 * Runs the wait step that asks the server, off the UI thread, whether online activation is
 * supported and, if so, fetches the available license keys. Run starts the first query, and its
 * continuation either raises one of the failure events or starts the second query. The second
 * query's continuation raises Success or VideoServerAvailableKeysError. Both background tasks run
 * on TaskScheduler.Default, and both continuations run on the UI scheduler captured at
 * construction, so every event reaches subscribers on that thread. At most one event is raised per
 * Run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer.LicenseInstall;
using GUISDK;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// VM для ключа ожидания, пока мы проверяем наличие ключей на сервере 
    /// </summary>
    internal class AvailableKeysSearcherVm : LicenseInstallStepVm
    {
        private readonly IServerLicenseKeysInfoProvider _serverLicenseKeysInfoProvider;
        private readonly TaskScheduler _uiContext;

        public event Action<List<LicenseKeyInfo>> Success;
        public event Action VideoServerAvailableKeysError;
        public event Action VideoServerNotSupportOnlineActivation;
        public event Action VideoServerUnavailable;

        public AvailableKeysSearcherVm(IServerLicenseKeysInfoProvider serverLicenseKeysInfoProvider)
        {
            if (serverLicenseKeysInfoProvider == null) throw new ArgumentNullException("serverLicenseKeysInfoProvider");

            _serverLicenseKeysInfoProvider = serverLicenseKeysInfoProvider;
            // FromCurrentSynchronizationContext throws InvalidOperationException when the current
            // thread has no synchronization context, so this object must be constructed on the UI
            // thread.
            _uiContext = TaskScheduler.FromCurrentSynchronizationContext();
        }

        public override void Dispose()
        {
            // Clearing the subscriber lists means a continuation that finishes after disposal
            // finds null events and raises nothing.
            Success = null;
            VideoServerAvailableKeysError = null;
            VideoServerNotSupportOnlineActivation = null;
            VideoServerUnavailable = null;
        }
                
        public override void Run()
        {
            base.Run();

            IsOnlineLicenseActivationSupportedAsync();
        }

        private void IsOnlineLicenseActivationSupportedAsync()
        {
            // The task is created cold and started only after the UI continuation is attached;
            // LongRunning asks the scheduler for a dedicated thread rather than a pool thread.
            var task = new Task<bool>(IsOnlineLicenseActivationSupportedRoutine, TaskCreationOptions.LongRunning);

            task.ContinueWith(IsOnlineLicenseActivationSupportedContinuation, _uiContext);

            task.Start(TaskScheduler.Default);
        }

        private bool IsOnlineLicenseActivationSupportedRoutine()
        {
            return _serverLicenseKeysInfoProvider.IsOnlineLicenseActivationSupported();
        }

        private void IsOnlineLicenseActivationSupportedContinuation(Task<bool> t)
        {
            // A faulted or cancelled check is reported as the server being unavailable; testing
            // these first keeps t.Result, which would rethrow the fault, from being read.
            if (t.IsFaulted || t.IsCanceled)
            {
                if (VideoServerUnavailable != null)
                    VideoServerUnavailable();
                return;
            }

            if (!t.Result)
            {
                if(VideoServerNotSupportOnlineActivation != null)
                    VideoServerNotSupportOnlineActivation();
                return;
            }

            SearchAvailableLicenseKeysAsync();
        }

        private void SearchAvailableLicenseKeysAsync()
        {
            var task = new Task<List<LicenseKeyInfo>>(GetAvailableLicenseKeys, TaskCreationOptions.LongRunning);

            task.ContinueWith(UpdateAvailableLicenseKeys, _uiContext);

            task.Start(TaskScheduler.Default);
        }

        private List<LicenseKeyInfo> GetAvailableLicenseKeys()
        {
            return _serverLicenseKeysInfoProvider.GetAvailableLicenseKeysInfo();
        }

        private void UpdateAvailableLicenseKeys(Task<List<LicenseKeyInfo>> t)
        {
            // A null list is treated like a failure, while an empty list still counts as success
            // and is passed to Success.
            if (t.IsFaulted || t.IsCanceled || t.Result == null)
            {
                if (VideoServerAvailableKeysError != null)
                    VideoServerAvailableKeysError();
                return;
            }

            if (Success != null)
                Success(t.Result);
        }
    }
}
