using System;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace GUISDK
{
    /// <summary>A context menu line that tells its listeners which action was chosen.</summary>
    public class ContextMenuItem : BaseViewModel
    {
        private ContextMenuItem(string header, ContextMenuAction action)
        {
            Header = header;
            Action = action;
            IsEnabled = true;
            Command = new RelayCommand(o => ActionExecuted?.Invoke(Action), o => IsEnabled);
        }

        public static ContextMenuItem CreateContextMenuItem(string header, ContextMenuAction action)
        {
            return new ContextMenuItem(header, action);
        }

        public ContextMenuAction Action { get; }

        public string Header
        {
            get { return NotifyPropertyGet(() => Header); }
            set { NotifyPropertySet(() => Header, value); }
        }

        public bool IsEnabled
        {
            get { return NotifyPropertyGet(() => IsEnabled); }
            set { NotifyPropertySet(() => IsEnabled, value); }
        }

        /// <summary>What the menu line runs: it raises ActionExecuted while the line is enabled.</summary>
        public ICommand Command { get; }

        public event Action<ContextMenuAction> ActionExecuted;
    }

    /// <summary>A chosen context menu action with the tree node it was chosen on.</summary>
    public class ContextMenuActionWithInitiator
    {
        public ContextMenuActionWithInitiator(ContextMenuAction contextMenuAction, TreeViewModel treeViewModel)
        {
            ContextMenuAction = contextMenuAction;
            TreeViewModel = treeViewModel;
        }

        public ContextMenuAction ContextMenuAction { get; }

        public TreeViewModel TreeViewModel { get; }
    }
}
