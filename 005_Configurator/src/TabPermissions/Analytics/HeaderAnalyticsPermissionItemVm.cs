/*
 * A header row that links its checked state with the module rows through a
 * ChildParentStateManager. A change in any subscribed child recomputes the header's state, and a
 * change to the header's checked state is pushed to the children.
 */
namespace Configurator.TabPermissions.Analytics
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Localization.Strings.Configurator;

    internal class HeaderAnalyticsPermissionItemVm : AnalyticsPermissionItemVm
    {
        private readonly ObservableCollection<AnalyticsPermissionItemVm> _childs;
        /// <summary>
        /// Builds fresh wrappers over the collection's current items on each access. Once the
        /// header is inserted into that same collection, it is wrapped too, with IsHeader true.
        /// </summary>
        private IEnumerable<ICheckableItem> CheckableChilds => _childs.Select(itemVm => new ItemCheckable(itemVm)).Cast<ICheckableItem>().ToList();

        private readonly ChildParentStateManager _itemChecker = new ChildParentStateManager();

        public HeaderAnalyticsPermissionItemVm(ObservableCollection<AnalyticsPermissionItemVm> childs)
            : base(isReadOnly: false, isEnabled: true, text: PermissionsEditor.AllAnalitics, analyticsId: System.Guid.Empty)
        {
            _childs = childs;
            foreach (var analyticsPermissionItemVm in _childs)
            {
                // Only rows present at this point are subscribed, so rows added to the collection
                // later do not update the header.
                analyticsPermissionItemVm.RightIsActiveChanged += ChildItemOnRightIsActiveChanged;
            }

            _itemChecker.ParentCheckedStateChanged += b => IsChecked = b;
            // The initial state is computed only after the callback is hooked, so the result lands
            // in IsChecked.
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
            private readonly AnalyticsPermissionItemVm _itemVm;

            public ItemCheckable(AnalyticsPermissionItemVm itemVm)
            {
                _itemVm = itemVm;
            }

            public bool? IsChecked
            {
                get => _itemVm.IsChecked;
                set => _itemVm.IsChecked = value;
            }

            public bool IsHeader => _itemVm.IsHeader;

            public bool IsEnabled => _itemVm.IsEnabled;
        }
    }
}
