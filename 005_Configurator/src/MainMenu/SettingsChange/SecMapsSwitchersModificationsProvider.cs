/*
 * Compares the map switchers of the current and initial configurations by id and reports each one
 * as added, removed or changed under the SecMapSwitchers category and the AdditionalSettings
 * stage. GetModifications stores both configs in fields that the lazy Where filters read. It then
 * materializes the added, removed and changed entries into one list in that order. A switcher
 * present in both configs counts as changed when the reflection comparison finds any difference.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.Util;

namespace Configurator.MainMenu.SettingsChange
{
    internal class SecMapsSwitchersModificationsProvider : IModificationsProvider
    {
        /// <summary>
        /// The filters read these fields when they are enumerated, which happens inside
        /// GetModifications through AddRange, after both fields are set.
        /// </summary>
        private CommonConfig _initialConfig;
        private CommonConfig _currentConfig;

        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _currentConfig = currentConfig;
            _initialConfig = initialConfig;

            var addedModifications = GetAddedModifications(GetAddedSecMapSwitchers());
            var removedModifications = GetRemovedModifications(GetRemovedSecMapSwitchers());
            var changedModifications = GetChangedModifications(GetChangedSecMapSwitchers());

            var result = new List<ModificationInfo>();
            result.AddRange(addedModifications);
            result.AddRange(removedModifications);
            result.AddRange(changedModifications);

            return result;
        }

        private IEnumerable<SecMapsSwitcher> GetAddedSecMapSwitchers()
        {
            return _currentConfig.SecMapsSwitchers.Where(IsSecMapsSwitcherNotInInitialConfig);
        }

        private IEnumerable<SecMapsSwitcher> GetRemovedSecMapSwitchers()
        {
            return _initialConfig.SecMapsSwitchers.Where(IsSecMapsSwitcherNotInCurrentConfig);
        }

        private IEnumerable<SecMapsSwitcher> GetChangedSecMapSwitchers()
        {
            return _currentConfig.SecMapsSwitchers.Where(IsSecMapsSwitcherMapModified);
        }

        private bool IsSecMapsSwitcherNotInInitialConfig(SecMapsSwitcher currentSecMapSwitcher)
        {
            // All returns true for an empty list, so when the initial config has no switchers,
            // every current switcher is reported as Added. Each check scans the whole list, so n
            // current against m initial switchers costs up to n·m id comparisons.
            return _initialConfig.SecMapsSwitchers.All(secMapsSwitcher => secMapsSwitcher.Id != currentSecMapSwitcher.Id);
        }

        private bool IsSecMapsSwitcherNotInCurrentConfig(SecMapsSwitcher initialSecMap)
        {
            return _currentConfig.SecMapsSwitchers.All(secMapSwitcher => secMapSwitcher.Id != initialSecMap.Id);
        }

        private bool IsSecMapsSwitcherMapModified(SecMapsSwitcher currentSecMapSwitcher)
        {
            // New switchers are left out here, so a switcher is never reported as both Added and
            // Changed.
            if (IsSecMapsSwitcherNotInInitialConfig(currentSecMapSwitcher))
            {
                return false;
            }

            // The guard above ensures a switcher with a matching id exists, so First finds one. If
            // ids repeat, only the first match is compared.
            return !EqualityHelper.AreObjectsEqualViaReflection
            (
                _initialConfig.SecMapsSwitchers.First(switcher => switcher.Id == currentSecMapSwitcher.Id),
                currentSecMapSwitcher
            );
        }

        private static IEnumerable<ModificationInfo> GetAddedModifications(IEnumerable<SecMapsSwitcher> addedSecMapSwitcher)
        {
            return addedSecMapSwitcher.Select(secMapSwitcher => GetModificationInfo(secMapSwitcher, ModificationType.Added));
        }

        private static IEnumerable<ModificationInfo> GetRemovedModifications(IEnumerable<SecMapsSwitcher> removedSecMapsSwitcher)
        {
            return removedSecMapsSwitcher.Select(secMapSwitcher => GetModificationInfo(secMapSwitcher, ModificationType.Removed));
        }

        private static IEnumerable<ModificationInfo> GetChangedModifications(IEnumerable<SecMapsSwitcher> modifiedSecMapsSwitchers)
        {
            return modifiedSecMapsSwitchers.Select(secMapSwitcher => GetModificationInfo(secMapSwitcher, ModificationType.Changed));
        }

        private static ModificationInfo GetModificationInfo(SecMapsSwitcher secMapSwitcher, ModificationType modificationType)
        {
            return new ModificationInfo(SettingsCategory.SecMapSwitchers, ConfigStages.AdditionalSettings, modificationType, secMapSwitcher.Id, secMapSwitcher.Name);
        }
    }
}
