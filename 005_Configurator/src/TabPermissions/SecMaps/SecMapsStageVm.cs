/*
 * Permissions stage that shows every SecMap in the config as a checkable row for one user group.
 * FillSecMapsList binds the group and builds the rows from the config's group-to-map assignments,
 * and Reinitialize rebuilds them. SaveChanges forbids every map for the group and then allows the
 * checked ones. In editable mode a header row is inserted first, after AnyItemsExist has been
 * computed from the real rows.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Gardalor.Config;
using GUISDK.Helpers;

namespace Configurator.TabPermissions.SecMaps
{
    internal class SecMapsStageVm : BaseViewModel, IStage
    {
        private readonly CommonConfig _config;
        /// <summary>
        /// Must be set through FillSecMapsList with a non-null group before Reinitialize or
        /// SaveChanges is called.
        /// </summary>
        private UserGroup _selectedGroup;

        public SecMapsStageVm(bool isReadOnly, CommonConfig config)
        {
            _config = config;
            IsReadOnly = isReadOnly;
            SecMapItems = new ObservableCollection<SecMapItemVm>();
        }

        public ObservableCollection<SecMapItemVm> SecMapItems
        {
            get { return NotifyPropertyGet(() => SecMapItems); }
            private set { NotifyPropertySet(() => SecMapItems, value); }
        }

        public bool IsReadOnly
        {
            get { return NotifyPropertyGet(() => IsReadOnly); }
            private set { NotifyPropertySet(() => IsReadOnly, value); }
        }
        
        public bool AnyItemsExist
        {
            get { return NotifyPropertyGet(() => AnyItemsExist); }
            private set { NotifyPropertySet(() => AnyItemsExist, value); }
        }

        public string Name { get { return Localization.Strings.Configurator.PermissionsEditor.Profiles; } }

        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        public void FillSecMapsList(UserGroup selectedGroup)
        {
            if (selectedGroup == null)
                return;
            _selectedGroup = selectedGroup;
            FillList();
        }

        public void SaveChanges()
        {
            var groupId = _selectedGroup.Id;
            // Forbidding all maps first means unchecked and indeterminate rows end up forbidden,
            // because only rows with IsChecked true are allowed back.
            foreach (var item in _config.SecMaps)
                _config.ForbidSecMap(groupId, item);
            foreach (SecMapItemVm rightCheckVm in SecMapItems)
            {
                // Skips the header row, whose state only sums up the other rows.
                if (rightCheckVm.IsHeader)
                    continue;
                if (rightCheckVm.IsChecked == true)
                    _config.AllowSecMap(groupId, rightCheckVm.SecMap);
            }
        }

        public void Reinitialize()
        {
            FillList();
        }

        private void FillList()
        {
            SecMapItems.Clear();
            foreach (SecMap map in _config.SecMaps)
            {
                var isChecked = _config.UserGroupHasSecMap(_selectedGroup.Id, map);
                var item = new SecMapItemVm(IsReadOnly, true, map.Name, map) {IsChecked = isChecked};
                SecMapItems.Add(item);
            }

            // Counted before the header is inserted, so a config with no SecMaps gives false even
            // in editable mode.
            AnyItemsExist = SecMapItems.Count > 0;

            if (IsReadOnly)
                return;
            var headerVm = new HeaderSecMapItemVm(SecMapItems);
            SecMapItems.Insert(0, headerVm);
        }
    }
}
