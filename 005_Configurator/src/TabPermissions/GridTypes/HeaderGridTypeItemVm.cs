/*
 * The "all grids" header row, which keeps itself and the grid type rows in step through a
 * ChildParentStateManager. It listens to each row's RightIsActiveChanged and recomputes its own
 * checked state, and it pushes its own check changes down to the rows. The rows reach the manager
 * through small ICheckableItem adapters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Localization.Strings;

namespace Configurator.TabPermissions.GridTypes
{
    internal class HeaderGridTypeItemVm : GridTypeItemVm
    {
        /// <summary>
        /// This is the same collection the stage fills, and the header is later inserted into it,
        /// so later adapter lists also wrap the header, which exposes IsHeader.
        /// </summary>
        private readonly ObservableCollection<GridTypeItemVm> _childs;
        private readonly ChildParentStateManager _itemChecker = new ChildParentStateManager();

        private IEnumerable<ICheckableItem> CheckableChilds
        {
            // A new adapter list is built on every access, so it reflects the collection's current
            // contents.
            get { return _childs.Select(itemVm => new ItemCheckable(itemVm)).Cast<ICheckableItem>().ToList(); }
        }
        
        public HeaderGridTypeItemVm(ObservableCollection<GridTypeItemVm> childs)
            : base(false, true, Localization.Strings.Configurator.PermissionsEditor.Allgrids, null)
        {
            _childs = childs;
            // Only rows present at construction are subscribed; rows added afterwards do not
            // trigger a recompute.
            foreach (var child in _childs)
            {
                child.RightIsActiveChanged += ChildItemOnRightIsActiveChanged;
            }
            // The parent state computed by the manager is written back to this row's IsChecked.
            _itemChecker.ParentCheckedStateChanged += (b => { IsChecked = b; });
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

        private class ItemCheckable : ICheckableItem
        {
            private readonly GridTypeItemVm _itemVm;

            public ItemCheckable(GridTypeItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get { return _itemVm.IsChecked; }
                set { _itemVm.IsChecked = value; }
            }

            public bool IsHeader
            {
                get { return _itemVm.IsHeader; }
            }

            public bool IsEnabled
            {
                get { return _itemVm.IsEnabled; }
            }
        }
    }
}
