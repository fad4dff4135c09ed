/*
 * Abstract base for view-model items with an editable name and an edit-mode flag, whose values are
 * stored through the base view model's NotifyPropertyGet/NotifyPropertySet helpers; derived
 * classes react to renames through NotifyNameChanged.
 */
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Вьюмодель редактируемой сущности
    /// </summary>
    internal abstract class NamedEditableItemVm : BaseViewModel
    {
        /// <summary>
        /// Конструктор NamedEditableItemVm
        /// </summary>
        protected NamedEditableItemVm(string name)
        {
            Name = name;
            // The command can run only while the item is not in edit mode; running it just sets
            // IsInEditMode to true, and leaving edit mode is up to other code.
            EnableEditModeCommand = new RelayCommand(Edit, o => !IsInEditMode);
        }

        /// <summary>
        /// Наименование
        /// </summary>
        public string Name
        {
            get { return NotifyPropertyGet(() => Name); }
            set
            {
                // The derived class is told the new name before it is stored, so during that call
                // Name still returns the old value.
                NotifyNameChanged(value);
                NotifyPropertySet(() => Name, value);
            }
        }

        /// <summary>
        /// Признак режима редактирования
        /// </summary>
        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }

        /// <summary>
        /// Команда редактирования
        /// </summary>
        public ICommand EnableEditModeCommand { get; }

        protected abstract void NotifyNameChanged(string newName);

        private void Edit(object obj)
        {
            IsInEditMode = true;
        }
    }
}
