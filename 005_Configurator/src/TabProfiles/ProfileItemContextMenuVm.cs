/*
 * Builds a two-entry context menu, with Delete first and Rename second, and forwards whichever
 * item is executed as one ContextMenuActionExecuted event that carries the chosen
 * ContextMenuAction.
 */
using System;
using System.Collections.ObjectModel;
using GUISDK;
using GUISDK.Helpers;
using Localization.Strings.Configurator;
using Langs = Localization.Strings.GUI.Tracker;

namespace Configurator.TabProfiles
{
    /// <summary>
    /// Вьюмодель контекстного меню элемента редактирования
    /// </summary>
    internal class ProfileItemContextMenuVm : BaseViewModel
    {
        /// <summary>
        /// Raised with Remove or ChangeName; since both menu items share one handler, subscribers
        /// tell them apart only by this value.
        /// </summary>
        public event Action<ContextMenuAction> ContextMenuActionExecuted;
        /// <summary>
        /// Элементы контекстного меню
        /// </summary>
        public ObservableCollection<ContextMenuItem> ContextMenuItems { get; }

        /// <summary>
        /// Конструктор класса ProfileItemContextMenuVm
        /// </summary>
        public ProfileItemContextMenuVm()
        {
            ContextMenuItems = new ObservableCollection<ContextMenuItem>();
            // The order in which items are added sets their order in the menu.
            var deleteContextItem = ContextMenuItem.CreateContextMenuItem(Localization.Strings.Configurator.MapsConfigEditor.Delete, ContextMenuAction.Remove);
            deleteContextItem.ActionExecuted += OnContextMenuActionExecuted;
            ContextMenuItems.Add(deleteContextItem);

            var changeNameContextItem = ContextMenuItem.CreateContextMenuItem(Langs.BindingUtils.Rename,
                ContextMenuAction.ChangeName);
            changeNameContextItem.ActionExecuted += OnContextMenuActionExecuted;
            ContextMenuItems.Add(changeNameContextItem);
        }

        private void OnContextMenuActionExecuted(ContextMenuAction contextMenuAction)
        {
            // Nothing happens when no subscriber is attached.
            ContextMenuActionExecuted?.Invoke(contextMenuAction);
        }
    }
}
