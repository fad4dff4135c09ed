/*
 * Edits which user groups hold one system right. The constructor lists every configured group,
 * sorted by name, and checks each item from the right's current value for that group. A header
 * item built over the same collection is then inserted at index 0. On OK, every group in the
 * config is saved: the checked groups get true, and all others get false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.TabPermissions.SystemTree;
using GUISDK.GuiEngine;

namespace Configurator.TabPermissions
{
    [View(typeof(SystemPermissionsEditor))]
    internal class SystemPermissionsEditorVm : ViewModelWithOkCancelOptions
    {
        private readonly CommonConfig _config;
        private readonly SystemRight _systemRightId;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

        public ObservableCollection<SystemPermissionsItemVm> GroupsList { get; }

        public SystemPermissionsEditorVm(CommonConfig config, SystemRight systemRightId,
           Guid selectedGroupId, DisabledFeaturesInfo disabledFeaturesInfo, string title) : base(title)
        {
            _config = config;
            _systemRightId = systemRightId;
            _disabledFeaturesInfo = disabledFeaturesInfo;

            GroupsList = new ObservableCollection<SystemPermissionsItemVm>();

            FillGroupsList(config, systemRightId, selectedGroupId);
        }

        protected override Task<bool> TryProcessOkAsync()
        {
            var checkedForPermissionGroupIds = GetCheckedForPermissionGroupIds();
            foreach (var userGroup in _config.UserGroups)
            {
                // Groups whose items are unchecked, or whose check state is null, are saved with
                // false.
                var value = checkedForPermissionGroupIds.Contains(userGroup.Id);
                _systemRightId.SaveRightAction(value, userGroup);
            }

            return Task.FromResult(true);
        }

        private void FillGroupsList(CommonConfig config, SystemRight systemPermissionId, Guid selectedGroupId)
        {
            GroupsList.Clear();
            // Groups are ordered by name for display, while saving walks _config.UserGroups in its
            // own order.
            var userGroups = config.UserGroups.OrderBy(g => g.Name).ToList();
            foreach (var userGroup in userGroups)
            {
                var isSelected = userGroup.Id == selectedGroupId;
                // An item is editable only while the features have not expired and the group is an
                // admin group.
                var isReadOnly = _disabledFeaturesInfo.IsServiceAvailableFeaturesExpired() || !userGroup.IsAdmin;
                var systemPermissionsItemVm = new SystemPermissionsItemVm(userGroup.Name, 
                    isReadOnly, userGroup.Id, isSelected);
                GroupsList.Add(systemPermissionsItemVm);
                // The check state is set after the item is added and reflects the right's current
                // stored value.
                systemPermissionsItemVm.IsChecked = systemPermissionId.GetRightValue(userGroup);
            }
            var headerSystemPermissionsItemVm = new HeaderSystemPermissionsItemVm(GroupsList);
            GroupsList.Insert(0, headerSystemPermissionsItemVm);
        }

        private List<Guid> GetCheckedForPermissionGroupIds()
        {
            // The header row is skipped, and an indeterminate (null) check state counts as not
            // checked.
            return GroupsList
                .Where(treeItemGroupsAndUserse => !treeItemGroupsAndUserse.IsHeader && (treeItemGroupsAndUserse.IsChecked ?? false))
                .Select(treeItemGroupsAndUserse => treeItemGroupsAndUserse.GroupId).ToList();
        }
    }
}
