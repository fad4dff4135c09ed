/*
 * Edits the list of archive mark categories held by a provider. One category view model is built
 * per stored category, and each one's DeleteArchiveMarkExecuted is routed to RemoveCategory.
 * Adding and removing update both the provider and Categories, so the two lists stay in the same
 * order, and the selection moves to the new item or is cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Gardalor.Archiving;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.TabServers.ArchiveMarks
{
    internal sealed class ArchiveMarksEditorVm : BaseViewModel
    {
        private readonly IConfigArchiveMarksProvider _archiveMarksProvider;
        private readonly string _newCategoryText;

        public ArchiveMarksEditorVm(IConfigArchiveMarksProvider archiveMarksProvider)
        {
            _archiveMarksProvider = archiveMarksProvider;
            _newCategoryText = Localization.Strings.GUI.ArchiveMarkEditor.Category;

            Categories = new ObservableCollection<ArchiveMarkCategoryVm>();

            foreach (var archiveMarkCategory in _archiveMarksProvider.ArchiveMarkCategories)
            {
                var categoryVm = new ArchiveMarkCategoryVm(archiveMarkCategory, _archiveMarksProvider);
                categoryVm.DeleteArchiveMarkExecuted += OnDeleteArchiveMarkExecuted;
                Categories.Add(categoryVm);
            }

            AddCategoryCommand = new RelayCommand(OnAddCategoryCommand, CanExecuteAddCommand);
        }

        public System.Windows.Input.ICommand AddCategoryCommand { get; }

        public ObservableCollection<ArchiveMarkCategoryVm> Categories { get; }

        public ArchiveMarkCategoryVm SelectedCategory
        {
            get { return NotifyPropertyGet(() => SelectedCategory); }
            set { NotifyPropertySet(() => SelectedCategory, value); }
        }

        /// <summary>
        /// Removes the row from the list and removes its category from the provider by Id; the
        /// selection is cleared even if another category was selected.
        /// </summary>
        private void RemoveCategory(ArchiveMarkCategoryVm markItem)
        {
            Categories.Remove(markItem);
            _archiveMarksProvider.RemoveArchiveMark(markItem.Id);

            SelectedCategory = null;
        }

        /// <summary>
        /// Adding is possible only when the localized base name is not empty.
        /// </summary>
        private bool CanExecuteAddCommand(object o)
        {
            return !string.IsNullOrEmpty(_newCategoryText);
        }

        private void OnAddCategoryCommand(object o)
        {
            // The name is the base text plus the current count: with three categories the new one
            // ends in 3. After a deletion the count can repeat, so two categories can end up with
            // the same name.
            var newGuid = Guid.NewGuid();
            var count = Categories.Count;
            var categoryName = string.Format("{0} {1}", _newCategoryText, count);

            var item = new ArchiveMarkCategory(newGuid, categoryName);
            var itemVm = new ArchiveMarkCategoryVm(item, _archiveMarksProvider);
            // New rows get the same delete wiring as the ones built in the constructor.
            itemVm.DeleteArchiveMarkExecuted += OnDeleteArchiveMarkExecuted;

            // The provider is updated before the list, and the new row, being last, becomes the
            // selection.
            _archiveMarksProvider.AddArchiveMark(item);
            Categories.Add(itemVm);

            SelectedCategory = Categories.LastOrDefault();
        }

        private void OnDeleteArchiveMarkExecuted(ArchiveMarkCategoryVm archiveMarkCategoryVm)
        {
            RemoveCategory(archiveMarkCategoryVm);
        }
    }
}
