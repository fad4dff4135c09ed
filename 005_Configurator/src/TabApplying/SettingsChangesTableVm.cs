/*
 * Keeps an observable list of configuration modifications for display, where the pair of Id and
 * Category identifies an entry. Add and remove requests are queued through
 * Invoking.BeginInvokeIfRequired, so the collection changes on the dispatching thread and may be
 * updated after the public call returns. Adding a known Id and Category replaces the entry only
 * when IsEqual reports a difference, and removal drops the first match.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GUISDK.Helpers;
using Configurator.MainMenu.SettingsChange;

namespace Configurator.TabApplying
{
    class SettingsChangesTableVm : BaseViewModel
    {
        public SettingsChangesTableVm()
        {
            ConfigChanges = new ObservableCollection<ModificationInfo>();
        }

        public ObservableCollection<ModificationInfo> ConfigChanges
        {
            get => NotifyPropertyGet(() => ConfigChanges);
            private set => NotifyPropertySet(() => ConfigChanges, value);
        }

        public void AddItemOfChange(ModificationInfo itemOfChange)
        {
            Invoking.BeginInvokeIfRequired(() => AddItemOfChangeIfNeeded(itemOfChange));
        }

        public void RemoveItemOfChange(ModificationInfo itemOfChange)
        {
            Invoking.BeginInvokeIfRequired(() => RemoveItemOfChangeIfNeeded(itemOfChange));
        }

        private void AddItemOfChangeIfNeeded(ModificationInfo itemOfChange)
        {
            if (ItemAlreadyInCollection(itemOfChange))
            {
                // An existing entry with the same Id and Category is never duplicated; it is
                // swapped only when its content differs.
                ReplaceItemIfNeeded(itemOfChange);
                return;
            }

            ConfigChanges.Add(itemOfChange);
        }

        private void ReplaceItemIfNeeded(ModificationInfo itemOfChange)
        {
            var existingItem = ConfigChanges.FirstOrDefault(item => ItemsIdAndCategoryEquals(item, itemOfChange));
            if (existingItem == null || existingItem.IsEqual(itemOfChange))
                return;

            // Replacement removes the entry and adds it again, so the updated entry moves to the
            // end of the list.
            ConfigChanges.Remove(existingItem);
            ConfigChanges.Add(itemOfChange);
        }

        private void RemoveItemOfChangeIfNeeded(ModificationInfo itemOfChange)
        {
            var existingItem = ConfigChanges.FirstOrDefault(item => ItemsIdAndCategoryEquals(itemOfChange, item));
            if (existingItem != null)
            {
                ConfigChanges.Remove(existingItem);
            }
        }

        private bool ItemAlreadyInCollection(ModificationInfo itemOfChange)
        {
            return ConfigChanges.Any(item => ItemsIdAndCategoryEquals(item, itemOfChange));
        }

        /// <summary>
        /// Identity ignores all other fields: two modifications with equal Id and Category count as
        /// the same row.
        /// </summary>
        private static bool ItemsIdAndCategoryEquals(ModificationInfo itemOfChange, ModificationInfo item)
        {
            return item.Id == itemOfChange.Id && item.Category == itemOfChange.Category;
        }
    }
}
