/*
 * Permissions stage that shows every sorted grid type as a checkable row for one user group.
 * FillGridsList binds a group and builds the rows from its allowed set, disabling locked types.
 * Reinitialize rebuilds the rows for the same group, and SaveChanges rewrites the group's allowed
 * list from the checked rows. In editable mode a header row is put first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Gardalor.Config;
using GUISDK.Helpers;
using Localization.Strings;

namespace Configurator.TabPermissions.GridTypes
{
    internal class GridTypesStageVm : BaseViewModel, IStage
    {
        /// <summary>
        /// Set by FillGridsList and read by Reinitialize and SaveChanges, so FillGridsList must
        /// first have received a non-null group.
        /// </summary>
        private UserGroup _selectedGroup;

        public GridTypesStageVm(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            GridTypesItems = new ObservableCollection<GridTypeItemVm>();
        }

        public ObservableCollection<GridTypeItemVm> GridTypesItems
        {
            get { return NotifyPropertyGet(() => GridTypesItems); }
            private set { NotifyPropertySet(() => GridTypesItems, value); }
        }

        public bool IsReadOnly
        {
            get { return NotifyPropertyGet(() => IsReadOnly); }
            private set { NotifyPropertySet(() => IsReadOnly, value); }
        }

        public string Name { get { return Localization.Strings.Configurator.PermissionsEditor.AllGrids; } }

        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        public void FillGridsList(UserGroup selectedGroup)
        {
            // A null group is ignored, so the previously bound group and its rows stay in place.
            if(selectedGroup == null)
                return;
            _selectedGroup = selectedGroup;
            FillList();
        }

        public void SaveChanges()
        {
            // Clearing first makes the stored list match exactly the rows whose IsChecked is true;
            // unchecked and indeterminate rows are dropped.
            _selectedGroup.GridTypesAllowed.Clear();
            foreach (GridTypeItemVm rightCheckVm in GridTypesItems)
            {
                // The header row is skipped so that its aggregate state is never saved as a grid
                // type.
                if(rightCheckVm.IsHeader)
                    continue;
                if (rightCheckVm.IsChecked == true)
                    _selectedGroup.GridTypesAllowed.Add(rightCheckVm.GridType);
            }
        }

        public void Reinitialize()
        {
            FillList();
        }

        private void FillList()
        {
            GridTypesItems.Clear();
            var allowed = _selectedGroup.GridTypesAllowed;
            var gridTypesSorted = GridTypesHelper.SortedGridTypes;
            var locked = GridTypesHelper.GridTypesLocked;
            foreach (var gridType in gridTypesSorted)
            {
                var isEnabled = !locked.Contains(gridType);
                var description = GridTypesHelper.TypeDescriptionShort(gridType);
                var item = new GridTypeItemVm(IsReadOnly, isEnabled, description, gridType);
                item.IsChecked = allowed.Contains(gridType);
                GridTypesItems.Add(item);
            }

            if (IsReadOnly)
                return;
            // The header is created after all rows exist so that it can subscribe to each of them.
            var headerVm = new HeaderGridTypeItemVm(GridTypesItems);
            GridTypesItems.Insert(0, headerVm);
        }
    }
}
