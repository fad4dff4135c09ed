/*
 * Provides the "all servers" header row, which checks or unchecks every server row at once and
 * reflects their combined state. A ChildParentStateManager handles both directions: a child change
 * recomputes the header's IsChecked, and toggling the header pushes the new value to the children
 * through UpdateCheckedStateForChildren.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Localization.Strings.Configurator;

namespace Configurator.TabPermissions.Servers
{
    // The tab's view PermissionsEditor (this namespace) would shadow the strings class.
    using PermissionsEditor = Localization.Strings.Configurator.PermissionsEditor;

    internal class HeaderServerItemVm : ServerItemVm
    {
        private readonly ObservableCollection<ServerItemVm> _childs;
        /// <summary>
        /// A new adapter list is created on each access, so it reflects whatever the shared
        /// collection holds at that moment.
        /// </summary>
        private IEnumerable<ICheckableItem> CheckableChilds => _childs.Select(itemVm => new ItemCheckable(itemVm)).Cast<ICheckableItem>().ToList();
        private readonly ChildParentStateManager _itemChecker = new ChildParentStateManager();

        public HeaderServerItemVm(ObservableCollection<ServerItemVm> childs) : base(false, true, PermissionsEditor.AllServers, null)
        {
            _childs = childs;

            // Subscribes only the rows present now; rows added later are not watched for changes.
            foreach (var childVm in _childs)
            {
                childVm.RightIsActiveChanged += ChildItemOnRightIsActiveChanged;
            }

            _itemChecker.ParentCheckedStateChanged += b => IsChecked = b;
            _itemChecker.SetStateForParent(CheckableChilds);

            IsHeader = true;
        }

        private void ChildItemOnRightIsActiveChanged()
        {
            _itemChecker.SetStateForParent(CheckableChilds);
        }

        protected override void UpdateCheckedStateForChildren(bool? newValue)
        {
            _itemChecker.SetStatesForChildren(newValue, CheckableChilds);
        }

        /// <summary>
        /// Adapter that exposes a server row's IsChecked, read and write, plus IsHeader and
        /// IsEnabled, to the state manager.
        /// </summary>
        private class ItemCheckable : ICheckableItem
        {
            private readonly ServerItemVm _itemVm;

            public ItemCheckable(ServerItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get { return _itemVm.IsChecked; }
                set { _itemVm.IsChecked = value; }
            }

            public bool IsHeader => _itemVm.IsHeader;

            public bool IsEnabled => _itemVm.IsEnabled;
        }
    }
}
