/*
 * View model for the car-group editor: it loads groups from the remote provider into Groups and
 * handles add, edit, save, cancel and delete. Opening the editor, through StartAddingGroupMode or
 * EditGroup, puts a new CarDatabaseGroupVm into SelectedCarGroup, raises ColorSetted and turns
 * IsInEditMode on. SaveGroup turns edit mode off, builds a CarGroup from that view model and
 * treats it as new when its Id is not yet in Groups. It then hands off, fire-and-forget, to the
 * add or update routine. Those routines reject duplicate names, call the provider, and only then
 * change Groups and raise GroupsUpdated. Remote failures are logged, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor.GUI;
using GUISDK.Helpers;
using Localization.Strings.AutoVPRSPlugin;
using PlateRecognition.Client.Common;
using PlateRecognition.Common;

namespace PlateRecognition.Client.CarDatabase
{
	internal class CarDatabaseGroupsEditorVm: BaseViewModel
    {
        /// <summary>
        /// Read by every double-click command this class creates: while it is true, CanExecute is
        /// false, so a double-click cannot open the editor.
        /// </summary>
        public bool IsCtrlPressed { get; set; }

        /// <summary>
        /// This class only reads the contents and assigns the list once, in the constructor. Its
        /// count decides what happens: 0 means nothing to delete, 1 means a by-name confirmation
        /// and double-click editing are allowed, and more than 1 means a bulk confirmation.
        /// </summary>
        public List<CarDatabaseGroupVm> SelectedCarGroupList
        {
            get { return NotifyPropertyGet(() => SelectedCarGroupList); }
            private set { NotifyPropertySet(() => SelectedCarGroupList,value); }
        }

        /// <summary>
        /// While editing, this holds a separate view model rather than the instance shown in
        /// Groups. SaveGroup and the add and update routines read it, so it must be non-null when
        /// Save runs. It is set back to null after a successful save or a cancel.
        /// </summary>
        public CarDatabaseGroupVm SelectedCarGroup
        {
            get { return NotifyPropertyGet(() => SelectedCarGroup); }
            set { NotifyPropertySet(() => SelectedCarGroup, value); }
        }

        public ObservableCollection<CarDatabaseGroupVm> Groups
        {
            get { return NotifyPropertyGet(() => Groups); }
            private set { NotifyPropertySet(() => Groups, value); }
        }
              
        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }

        public ICommand EditGroupCommand { get; }

        public ICommand DeleteGroupCommand { get; }

        public ICommand AddGroupCommand { get; }

        public ICommand CancelEditingCommand { get; }

        public ICommand SaveGroupCommand { get; }

        public event Action GroupsUpdated;

        /// <summary>
        /// Carries a brush built from the ArgbColor of the group being opened for editing.
        /// </summary>
        public event Action<SolidColorBrush> ColorSetted;

        /// <summary>
        /// Raised with the localized duplicate-name message when a save is rejected.
        /// </summary>
        public event Action<string> ShowErrorInfo;

        private readonly ICarDatabaseRemoteProvider _carDatabaseRemoteProvider;

        /// <summary>
        /// Groups must exist before LoadGroupsAsync, which clears it. The load is not awaited, so
        /// the constructor returns before any groups arrive.
        /// </summary>
        public CarDatabaseGroupsEditorVm(ICarDatabaseRemoteProvider carDatabaseRemoteProvider)
        {
            SelectedCarGroupList =new List<CarDatabaseGroupVm>();
            _carDatabaseRemoteProvider = carDatabaseRemoteProvider;
            SaveGroupCommand = new RelayCommand(
                SaveGroup);
            CancelEditingCommand = new RelayCommand(
                CancelEditing);
            AddGroupCommand = new RelayCommand(
                StartAddingGroupMode);
            DeleteGroupCommand = new RelayCommand(
                DeleteGroup);
            EditGroupCommand = new RelayCommand(
                EditGroup);
            Groups = new ObservableCollection<CarDatabaseGroupVm>();
            LoadGroupsAsync();
        }

        /// <summary>
        /// A group from StartAddingGroupMode has a fresh Guid that is not in Groups, so it is
        /// added. A copy made by EditGroup keeps its Id, so it is updated. Edit mode is already off
        /// before the remote call finishes.
        /// </summary>
        public void SaveGroup(object o)
        {
            IsInEditMode = false;
            bool isNewGroup = Groups.FirstOrDefault(a => a.Id == SelectedCarGroup.Id) == null;
            var carGroup = new CarGroup(
                        SelectedCarGroup.Id,
                        SelectedCarGroup.Name,
                        SelectedCarGroup.ArgbColor,
                        SelectedCarGroup.IsAlarm,
                        SelectedCarGroup.IsBarrierAccess
                        );
            if (isNewGroup)
            {
                AddNewGroupAsync(carGroup);
            }
            else
            {
                UpdateGroupAsync(carGroup);
            }
        }

        public void StartAddingGroupMode(object o)
        {
            // An empty name with both flags off. The new Guid is the only thing that makes
            // SaveGroup treat this as a new group.
            var group = new CarGroup(Guid.NewGuid(), string.Empty, -1, false, false);
            SelectedCarGroup = new CarDatabaseGroupVm(@group)
            {
                DoubleClickCommand = new RelayCommand(OnCarGroupDoubleClick, obj => !IsCtrlPressed)
            };
            var col = new SolidColorBrush(BrushColorIntConverterHelper.GetColorFromInt(SelectedCarGroup.ArgbColor));
            ColorSetted?.Invoke(col);
            IsInEditMode = true;
        }

        /// <summary>
        /// An id not in Groups returns quietly. The local removal and GroupsUpdated happen only
        /// after the provider call succeeds, so after a failure the group stays listed and the
        /// exception is logged.
        /// </summary>
        public async Task DeleteGroupAsync(Guid groupIdToRemove)
        {
            var group = Groups.FirstOrDefault(a => a.Id == groupIdToRemove);
            if (@group == null) return;
            var carGroup = new CarGroup(@group.Id,
                @group.Name, @group.ArgbColor, 
                @group.IsAlarm, 
                @group.IsBarrierAccess);
            try
            {
                await _carDatabaseRemoteProvider.RemoveGroupAsync(carGroup);
                Groups.Remove(@group);
                GroupsUpdated?.Invoke();
            }
            catch (CarCommandLicenseException ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "DeleteGroup");
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "DeleteGroup");
            }
        }

        /// <summary>
        /// Edits were made on a separate view model, so dropping it leaves the listed group
        /// unchanged.
        /// </summary>
        public void CancelEditing(object o)
        {
            IsInEditMode = false;
            SelectedCarGroup = null;
        }

        /// <summary>
        /// Clearing first keeps a reload from duplicating entries. Because the method is async
        /// void, callers cannot await it. After a failure, Groups holds whatever was added before
        /// the exception.
        /// </summary>
        public async void LoadGroupsAsync()
        {
            Groups.Clear();
            try
            {
                var groupList = await _carDatabaseRemoteProvider.GetGroupsAsync();
                foreach (var group in groupList)
                {
                    var carDatabaseGroupVm = new CarDatabaseGroupVm(group)
                    {
                        DoubleClickCommand = new RelayCommand(OnCarGroupDoubleClick,
                            obj => !IsCtrlPressed)
                    };
                    Groups.Add(carDatabaseGroupVm);
                }
            }
            catch (CarCommandLicenseException ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "LoadGroupsAsync");
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "LoadGroupsAsync");
            }
        }

        /// <summary>
        /// With one item selected, the message is formatted with SelectedCarGroup's name. With
        /// several, it is formatted with the count; for example, 3 selected gives the bulk message
        /// with 3. Nothing happens if the user declines.
        /// </summary>
        private async void DeleteGroup(object o)
        {
            string message = "";
            if (SelectedCarGroupList.Count == 0)
            {
                return;
            }
            if (SelectedCarGroupList.Count == 1)
            {
                message = string.Format(CarCatalog.SureRemoveGroup, SelectedCarGroup.Name);
            }
            else if (SelectedCarGroupList.Count > 1)
            {
                message = string.Format(CarCatalog.SureRemoveCatalogAll, SelectedCarGroupList.Count);
            }
            if (!GUISDK.Controls.McMessageBox.ConfirmDlg(AncestorHelper.FindActiveWindow(), message)) return;
            // Deletes each group from a snapshot of the selection taken before the first removal.
            foreach (var groupId in SelectedCarGroupList.Select(g => g.Id).ToList())
            {
                // Each deletion is awaited in turn, so the provider calls run one at a time in
                // selection order.
                await DeleteGroupAsync(groupId);
            }
        }

        /// <summary>
        /// Editing happens only when exactly one group is selected. EditGroup works on
        /// SelectedCarGroup and ignores the argument.
        /// </summary>
        private void OnCarGroupDoubleClick(object obj)
        {
            if (SelectedCarGroupList.Count == 1)
            {
                EditGroup(obj);
            }
        }
        /// <summary>
        /// A new view model is built over the same CarGroup and given the current display values.
        /// Edits then stay off the listed item until UpdateGroupAsync copies them back.
        /// </summary>
        private void EditGroup(object o)
        {
            var group = SelectedCarGroup;
            if (@group == null) return;
            SelectedCarGroup = new CarDatabaseGroupVm(group.CarGroup)
            {
                Name = @group.Name,
                ArgbColor = @group.ArgbColor,
                IsAlarm = @group.IsAlarm,
                IsBarrierAccess = @group.IsBarrierAccess,
                DoubleClickCommand = new RelayCommand(OnCarGroupDoubleClick, obj => !IsCtrlPressed)
            };
            var col = new SolidColorBrush(BrushColorIntConverterHelper.GetColorFromInt(SelectedCarGroup.ArgbColor));
            ColorSetted?.Invoke(col);
            IsInEditMode = true;
        }

        /// <summary>
        /// Name matching is exact, case-sensitive string equality against groups with other Ids. On
        /// a duplicate, SelectedCarGroup stays set even though edit mode is already off. On
        /// success, the view model held in SelectedCarGroup itself is added to Groups.
        /// </summary>
        private async void AddNewGroupAsync(CarGroup carGroup)
        {
            try
            {
                if (Groups.Any(gr => gr.Name == carGroup.Name && gr.Id != carGroup.Id))
                {
                    ShowErrorInfo?.Invoke(CarCatalog.ErorrTheSameGroupName);
                    return;
                }
                await _carDatabaseRemoteProvider.AddGroupAsync(carGroup);
                Groups.Add(SelectedCarGroup);
                SelectedCarGroup = null;
                GroupsUpdated?.Invoke();
            }
            catch (CarCommandLicenseException ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "AddNewGroupAsync");
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "AddNewGroupAsync");
            }
        }

        /// <summary>
        /// After the provider accepts the change, the name, colour and flags are copied onto the
        /// listed view model in place. If that Id has left Groups meanwhile, the method returns
        /// without clearing SelectedCarGroup or raising GroupsUpdated.
        /// </summary>
        private async void UpdateGroupAsync(CarGroup carGroup)
        {
            try
            {
                if (Groups.Any(gr => gr.Name == carGroup.Name && gr.Id != carGroup.Id))
                {

                    ShowErrorInfo?.Invoke(CarCatalog.ErorrTheSameGroupName);
                    return;
                }

                await _carDatabaseRemoteProvider.UpdateGroupAsync(carGroup);
                var groupVm = Groups.FirstOrDefault(a => a.Id == SelectedCarGroup.Id);

                if (groupVm == null) return;
                groupVm.ArgbColor = SelectedCarGroup.ArgbColor;
                groupVm.IsAlarm = SelectedCarGroup.IsAlarm;
                groupVm.IsBarrierAccess = SelectedCarGroup.IsBarrierAccess;
                groupVm.Name = SelectedCarGroup.Name;
                SelectedCarGroup = null;
                GroupsUpdated?.Invoke();
            }
            catch (CarCommandLicenseException ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "UpdateGroupAsync");
            }
            catch (Exception ex)
            {
                PlateRecognitionCommon.Logger.LogException(ex, "UpdateGroupAsync");
            }
        }
    }
}
