/*
 * Watches the loaded common configuration for changes on a background polling loop and passes the
 * results on as its own events. A SettingsChangeDetector reports stage changes and added or
 * removed modifications, and a CanApplyDetector reports remote changes, local changes and storage
 * availability; the constructor subscribes forwarding handlers to both. StartDetectorAsync stores
 * the reference config in the change detector, then starts a thread whose loop runs both checks
 * side by side every five seconds. The loop ends when Stop, Dispose or a remote change sets the
 * terminate flag, or when a newer thread replaces it.
 */
namespace Configurator.MainMenu.SettingsChange
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Gardalor.Config;
    using Gardalor.Util;
    using Configurator.Common;
    using Configurator.TabCameras.TabAnalyze;

    internal class SettingsChangeDetectorStarter : IDisposable
    {
        public SettingsChangeDetectorStarter(
            CommonConfig config,
            IAdvancedConfigProvider configProvider,
            IAnalystMapProvider analystMapProvider)
        {
            // Only config is checked for null; the two providers go straight to the detectors.
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            CommonConfig = config;
            _settingsChangeDetector = new SettingsChangeDetector(config, analystMapProvider);
            _canApplyDetector = new CanApplyDetector(CommonConfig, configProvider);
            // Each handler below raises this class's matching public event, so listeners never
            // subscribe to the detectors directly.
            _settingsChangeDetector.SettingsStageChanged += OnSettingsStageChanged;
            _settingsChangeDetector.ItemAdded += OnItemOfChangeAdded;
            _settingsChangeDetector.ItemRemoved += OnItemOfChangeRemoved;
            _canApplyDetector.ConfigChangedRemotely += NotifyConfigChangedRemotely;
            _canApplyDetector.ConfigChangedLocally += RaiseConfigChangedLocally;
            _canApplyDetector.StorageAvailabilityChanged += NotifyStorageAvailabilityChanged;
        }

        public event Action ConfigChangedRemotely;

        public event Action ConfigChangedLocally;

        public event Action<ConfigStages, bool> ConfigStageChanged;

        public event Action<bool> StorageAvailabilityChanged;

        public event Action<ModificationInfo> ModificationAdded;

        public event Action<ModificationInfo> ModificationRemoved;

        public CommonConfig CommonConfig { get; }

        /// <summary>
        /// The flag is set first so a loop between passes exits on its next check; the thread is
        /// aborted only if one was ever started.
        /// </summary>
        public void StopCheckingForActualConfig()
        {
            _updatingIsTerminated = true;

            if (_checkSettingsThread != null)
            {
                _checkSettingsThread.Abort();
            }
        }

        /// <summary>
        /// The can-apply detector gets the new config before StartDetectorAsync reseeds the change
        /// detector and restarts the loop.
        /// </summary>
        public async Task UpdateCommonConfigAsync(CommonConfig commonConfig)
        {
            _canApplyDetector.UpdateCommonConfig(commonConfig);
            await StartDetectorAsync(commonConfig);
        }

        /// <summary>
        /// Nulling every public event stops all forwarding after disposal, and the terminate flag
        /// stops the loop at its next condition check before the change detector is disposed.
        /// </summary>
        public void Dispose()
        {
            ConfigChangedLocally = null;
            ConfigChangedRemotely = null;
            ConfigStageChanged = null;
            StorageAvailabilityChanged = null;
            ModificationAdded = null;
            ModificationRemoved = null;
            _updatingIsTerminated = true;
            _settingsChangeDetector.Dispose();
        }

        public async Task StartDetectorAsync(CommonConfig commonConfig)
        {
            // The reference copy is stored before any thread starts, because
            // UpdateSettingsStateAsync skips every pass while CommonConfigInitialCopy is null.
            await _settingsChangeDetector.UpdateCommonConfigInitialCopyAsync(commonConfig);

            // A restart replaces any running loop; even if that thread kept going, its loop
            // condition fails once it no longer matches _checkSettingsThread.
            if (_checkSettingsThread != null)
            {
                _checkSettingsThread.Abort();
            }

            _checkSettingsThread = ThreadUtils.CreateThread(() => SettingsUpdatingAsync(), "Check servers states thread");
            // The flag is cleared after the field is replaced and before Start, so a flag left set
            // by an earlier Stop or Dispose does not end the new loop on its first check.
            _updatingIsTerminated = false;
            _checkSettingsThread.Start();
        }

        public void NotifyNewLicenseKeyWasInstalled()
        {
            _canApplyDetector.SetConfigWasChangedLocally();
        }

        private void OnSettingsStageChanged(ConfigStages stage, bool isSettingChanged)
        {
            ConfigStageChanged?.Invoke(stage, isSettingChanged);
        }

        private void OnItemOfChangeAdded(ModificationInfo item)
        {
            ModificationAdded?.Invoke(item);
        }

        private void OnItemOfChangeRemoved(ModificationInfo item)
        {
            ModificationRemoved?.Invoke(item);
        }

        private async Task SettingsUpdatingAsync()
        {
            // The loop keeps the thread it started on and compares it on each pass through
            // Volatile.Read, which sees a replacement written from another thread.
            var ownThread = Thread.CurrentThread;
            while (!_updatingIsTerminated && ownThread == Volatile.Read(ref _checkSettingsThread))
            {
                try
                {
                    await UpdateSettingsStateAsync();
                }
                catch (Exception e)
                {
                    Program.HandleException(e, "error while detect config settings change");
                }
                finally
                {
                    // Sleeping in finally keeps passes five seconds apart whether the checks
                    // succeeded or threw.
                    Thread.Sleep(5000);
                }
            }
        }

        private async Task UpdateSettingsStateAsync()
        {
            if (_settingsChangeDetector.CommonConfigInitialCopy == null)
            {
                return;
            }

            // Both checks run as separate tasks and WhenAll waits for both; an exception from
            // either is rethrown here and handled by the loop's catch.
            var tasks = new System.Collections.Generic.List<Task>();
            var settingsChangedTask = new Task(_settingsChangeDetector.UpdateSettingsChanged);
            settingsChangedTask.Start();
            tasks.Add(settingsChangedTask);
            var configActualTask = new Task(_canApplyDetector.CheckConfigIsActual);
            configActualTask.Start();
            tasks.Add(configActualTask);
            await Task.WhenAll(tasks);
        }

        private void NotifyConfigChangedRemotely()
        {
            // Listeners are notified before Dispose nulls the event; after this the starter stops
            // polling and forwards nothing.
            ConfigChangedRemotely?.Invoke();
            Dispose();
        }

        private void RaiseConfigChangedLocally()
        {
            ConfigChangedLocally?.Invoke();
        }

        private void NotifyStorageAvailabilityChanged(bool value)
        {
            StorageAvailabilityChanged?.Invoke(value);
        }

        private readonly SettingsChangeDetector _settingsChangeDetector;
        private readonly CanApplyDetector _canApplyDetector;
        private Thread _checkSettingsThread;
        /// <summary>
        /// Volatile because the caller's thread writes it and the polling loop reads it.
        /// </summary>
        private volatile bool _updatingIsTerminated;
    }
}
