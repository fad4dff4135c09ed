/*
 * Wraps one archive mark category for the editor list. It copies Id and Name from the model when
 * constructed, writes later Name edits back to the category that the marks provider finds by Id,
 * and exposes edit and delete commands. Edit only switches IsInEditMode on. Delete raises
 * DeleteArchiveMarkExecuted with this instance, so removing the category is left to the
 * subscriber.
 */
using System;
using System.Windows.Input;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.TabServers.ArchiveMarks
{
    internal class ArchiveMarkCategoryVm : BaseViewModel
    {
        private readonly ArchiveMarkCategory _category;
        private readonly IConfigArchiveMarksProvider _marksProvider;
        public event Action<ArchiveMarkCategoryVm> DeleteArchiveMarkExecuted;

        public ArchiveMarkCategoryVm(ArchiveMarkCategory category, IConfigArchiveMarksProvider marksProvider)
        {
            _category = category;
            _marksProvider = marksProvider;
            Id = category.Id;
            Name = category.Name;
            DeleteCommand = new RelayCommand(DeleteArchiveMark);
            EditCommand = new RelayCommand(EditArchiveMark);
        }

        public ICommand DeleteCommand { get; }
        public ICommand EditCommand { get; }

        public bool IsDefaultCategory
        {
            get
            {
                return IsDefaultMarkCategory(_category);
            }
        }

        public Guid Id { get; }

        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            set
            {
                // The new name is stored and notified first, then copied to the model that the
                // provider returns for this Id. If the provider no longer has that category, the
                // edit stays only in this view model. The constructor's assignment takes this same
                // path.
                NotifyPropertySet(() => Name, value);
                ArchiveMarkCategory editableMark = _marksProvider.FindArchiveMark(Id);
                if (editableMark == null)
                    return;

                editableMark.Name = Name;
            }
        }

        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }

        private void EditArchiveMark(object obj)
        {
            IsInEditMode = true;
        }

        private void DeleteArchiveMark(object obj)
        {
            DeleteArchiveMarkExecuted?.Invoke(this);
        }

        private static bool IsDefaultMarkCategory(ArchiveMarkCategory mark)
        {
            // A category counts as default when its Id equals ImportantMarkId or the second fixed
            // Id below; every other Id gives false.
            bool isImportant = mark.Id.Equals(ArchiveMarkCategory.ImportantMarkId);
            bool isPossiblyTerminalServer = mark.Id.Equals(new Guid("003DC816-F956-4E84-8D1E-214EB9118BAF"));
            return isImportant || isPossiblyTerminalServer;
        }
    }
}
