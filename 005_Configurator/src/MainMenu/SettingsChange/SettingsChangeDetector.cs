/*
 * Tracks pending configuration changes by comparing the live config with a deep copy kept as the
 * baseline. UpdateCommonConfigInitialCopyAsync sets that copy and must run before
 * UpdateSettingsChanged. Each update asks ConfigChangesDistributor for the current change list and
 * raises ItemAdded and ItemRemoved for entries that appeared or vanished since the previous call.
 * It then recomputes per-stage flags, and SettingsStageChanged fires for every tracked stage on
 * each update, not only for stages whose flag changed.
 */
using Gardalor;
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Configurator.TabCameras.TabAnalyze;
using System.Linq;
using System.Threading.Tasks;

namespace Configurator.MainMenu.SettingsChange
{
    internal class SettingsChangeDetector : IDisposable
    {
        private readonly ConfigChangesDistributor _configChangesDistributor;
        private CommonConfig _currentCommonConfig;

        /// <summary>
        /// These flags are reset and rebuilt from the change list on every update.
        /// </summary>
        private readonly Dictionary<ConfigStages, bool> _stagesChanged = new Dictionary<ConfigStages, bool>()
        {
            { ConfigStages.StartupSettings, false },
            { ConfigStages.Hardware, false },
            { ConfigStages.Users, false },
            { ConfigStages.Cameras, false },
            { ConfigStages.AdditionalSettings, false },
            { ConfigStages.Automation, false }
        };

        /// <summary>
        /// Change list from the previous update, used to work out which entries are new and which
        /// are gone.
        /// </summary>
        private List<ModificationInfo> _configItemOfChanges = new List<ModificationInfo>();

        public event Action<ModificationInfo> ItemAdded;
        public event Action<ModificationInfo> ItemRemoved;
        public event Action<ConfigStages, bool> SettingsStageChanged;

        public CommonConfig CommonConfigInitialCopy { get; private set; }

        public SettingsChangeDetector(CommonConfig config, IAnalystMapProvider analystMapProvider)
        {
            if (config is null)
                throw new ArgumentNullException("config");

            _currentCommonConfig = config;
            _configChangesDistributor = new ConfigChangesDistributor(analystMapProvider);
        }

        public void Dispose()
        {
            // Clearing the events drops all subscribers, so later updates call back into none of
            // them.
            ItemAdded = null;
            ItemRemoved = null;
            SettingsStageChanged = null;
        }

        public async Task UpdateCommonConfigInitialCopyAsync(CommonConfig commonConfig)
        {
            // If GetDeepCopy throws, the exception is logged and CommonConfigInitialCopy keeps its
            // previous value, while the current config reference has already been replaced.
            _currentCommonConfig = commonConfig;

            try
            {
                // Copying and hashing run in a started task that is awaited, so a failure surfaces
                // at the await and is caught below.
                var task = new Task(() =>
                {
                    CommonConfigInitialCopy = _currentCommonConfig.GetDeepCopy();
                    CommonConfigInitialCopy.UpdateHashStringsOfAllChannels();
                });
                task.Start();
                await task;
            }
            catch (Exception exception)
            {
                exception.LogMsg("error while detect config settings change");
            }
        }

        public void UpdateSettingsChanged()
        {
            var newItemsOfChanges = _configChangesDistributor.GetItemsOfChanges(_currentCommonConfig, CommonConfigInitialCopy);

            // Matching uses IsEqual, which ignores Stage. Both queries are lazy and read
            // _configItemOfChanges, so they must be enumerated before it is replaced below.
            // Example: previous {A, B} and new {B, C} raise ItemAdded for C and ItemRemoved for A.
            var addedItems = newItemsOfChanges.Where(item => !IsItemOfChangeInCollection(item, _configItemOfChanges));
            var removedItems = _configItemOfChanges.Where(item => !IsItemOfChangeInCollection(item, newItemsOfChanges));

            foreach (var item in addedItems)
            {
                ItemAdded?.Invoke(item);
            }

            foreach (var item in removedItems)
            {
                ItemRemoved?.Invoke(item);
            }

            _configItemOfChanges = newItemsOfChanges.ToList();

            UpdateStagesChangedAndRaiseEventIfNeeded();
        }

        private void UpdateStagesChangedAndRaiseEventIfNeeded()
        {
            foreach (var key in _stagesChanged.Keys.ToList())
            {
                _stagesChanged[key] = false;
            }

            foreach (var item in _configItemOfChanges)
            {
                // Default-type entries leave their stage unmarked. A Bindings entry also marks
                // Hardware, whatever its own stage.
                if (item.Type != ModificationType.Default)
                {
                    _stagesChanged[item.Stage] = true;
                }

                if (item.Category == SettingsCategory.Bindings)
                {
                    _stagesChanged[ConfigStages.Hardware] = true;
                }
            }

            // Events are raised in enum order, and only for stages that are keys in the
            // dictionary.
            var allStages = (ConfigStages[])Enum.GetValues(typeof(ConfigStages));
            foreach (var configStage in allStages)
            {
                if (_stagesChanged.ContainsKey(configStage))
                {
                    SettingsStageChanged?.Invoke(configStage, _stagesChanged[configStage]);
                }
            }
        }

        private static bool IsItemOfChangeInCollection(ModificationInfo itemOfChange, IEnumerable<ModificationInfo> collection)
        {
            return collection.Any(item => item.IsEqual(itemOfChange));
        }
    }
}
