/*
 * Compares the archive mark categories of a current and an initial CommonConfig by Id and reports
 * each difference as a ModificationInfo in the ArchiveMarks category at the Automation stage.
 * GetModifications first stores both configs in fields, and the added, removed and changed queries
 * then read those fields. A category only in the current config is Added, one only in the initial
 * config is Removed, and one whose Id is in both but whose two versions differ is Changed. Results
 * come back in that order: all added, then all removed, then all changed.
 */
using System.Collections.Generic;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Util;

namespace Configurator.MainMenu.SettingsChange
{
    class ArchiveMarksModificationsProvider : IModificationsProvider
    {
        /// <summary>
        /// Configs of the call in progress, set at the start of GetModifications; the queries below
        /// read these fields rather than taking parameters.
        /// </summary>
        CommonConfig _initialConfig;
        CommonConfig _currentConfig;

        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _currentConfig = currentConfig;
            _initialConfig = initialConfig;

            // These are deferred LINQ queries, so nothing is compared here; each runs when
            // AddRange enumerates it below, while the fields still hold this call's configs.
            var addedModification = GetAddedModificationInfoList(GetAddedArchiveMarkCategories());
            var removedModification = GetRemovedModificationInfoList(GetRemovedArchiveMarkCategories());
            var changedModification = GetChangedModificationInfoList(GetChangedArchiveMarkCategories());

            var resultList = new List<ModificationInfo>();
            resultList.AddRange(addedModification);
            resultList.AddRange(removedModification);
            resultList.AddRange(changedModification);
            return resultList;
        }

        IEnumerable<ArchiveMarkCategory> GetAddedArchiveMarkCategories()
        {
            // Example: initial Ids {A, B} and current Ids {B, C} give C as added, A as removed,
            // and B as the only candidate for a change.
            return _currentConfig.ArchiveMarkCategories.Where(IsArchiveMarkCategoryNotInInitialConfig);
        }

        IEnumerable<ArchiveMarkCategory> GetRemovedArchiveMarkCategories()
        {
            return _initialConfig.ArchiveMarkCategories.Where(IsArchiveMarkCategoryNotInCurrentConfig);
        }

        IEnumerable<ArchiveMarkCategory> GetChangedArchiveMarkCategories()
        {
            // Runs over the current list only, so a category must exist in both configs to be
            // reported as changed.
            return _currentConfig.ArchiveMarkCategories.Where(IsArchiveMarkCategoryModified);
        }

        bool IsArchiveMarkCategoryNotInInitialConfig(
            ArchiveMarkCategory currentArchiveMarkCategory)
        {
            // All returns true for an empty initial list, so with no initial categories every
            // current category counts as added.
            return _initialConfig.ArchiveMarkCategories
                .All(archiveMarkCategory => archiveMarkCategory.Id != currentArchiveMarkCategory.Id);
        }

        bool IsArchiveMarkCategoryNotInCurrentConfig(
            ArchiveMarkCategory initialArchiveMarkCategory)
        {
            // Mirror of the check above: an initial category whose Id is absent from the current
            // list is reported as removed.
            return _currentConfig.ArchiveMarkCategories
                .All(archiveMarkCategory => archiveMarkCategory.Id != initialArchiveMarkCategory.Id);
        }

        /// <summary>
        /// Returns false for a null entry, for a category new in the current config, or when no
        /// initial match is found; otherwise it compares the two versions.
        /// </summary>
        bool IsArchiveMarkCategoryModified(ArchiveMarkCategory currentArchiveMarkCategory)
        {
            if (currentArchiveMarkCategory == null)
            {
                return false;
            }

            if (IsArchiveMarkCategoryNotInInitialConfig(currentArchiveMarkCategory))
            {
                return false;
            }

            // If several initial categories share this Id, only the first is compared.
            var initialArchiveMarkCategory = _initialConfig.ArchiveMarkCategories.FirstOrDefault(
                archiveMarkCategory => archiveMarkCategory.Id == currentArchiveMarkCategory.Id);

            if (initialArchiveMarkCategory == null)
            {
                return false;
            }

            // Changed only when EqualityHelper.AreObjectsTheSame reports that the initial and
            // current versions differ.
            return !EqualityHelper.AreObjectsTheSame(initialArchiveMarkCategory, currentArchiveMarkCategory);
        }

        static IEnumerable<ModificationInfo> GetAddedModificationInfoList(
            IEnumerable<ArchiveMarkCategory> addedArchiveMarkCategories)
        {
            return addedArchiveMarkCategories.Select(archiveMarkCategory => 
                GetModificationInfo(archiveMarkCategory, ModificationType.Added));
        }

        static IEnumerable<ModificationInfo> GetRemovedModificationInfoList(
            IEnumerable<ArchiveMarkCategory> removedArchiveMarkCategories)
        {
            return removedArchiveMarkCategories.Select(archiveMarkCategory => 
                GetModificationInfo(archiveMarkCategory, ModificationType.Removed));
        }

        static IEnumerable<ModificationInfo> GetChangedModificationInfoList(
            IEnumerable<ArchiveMarkCategory> modifiedArchiveMarkCategories)
        {
            return modifiedArchiveMarkCategories.Select(archiveMarkCategory => 
                GetModificationInfo(archiveMarkCategory, ModificationType.Changed));
        }

        /// <summary>
        /// The entry takes Id and Name from the category passed in, so a removed category is named
        /// as it was in the initial config.
        /// </summary>
        static ModificationInfo GetModificationInfo(
            ArchiveMarkCategory archiveMarkCategory, ModificationType modificationType)
        {
            var info = new ModificationInfo(
                SettingsCategory.ArchiveMarks, ConfigStages.Automation, modificationType, archiveMarkCategory.Id, archiveMarkCategory.Name);
            return info;
        }
    }
}
