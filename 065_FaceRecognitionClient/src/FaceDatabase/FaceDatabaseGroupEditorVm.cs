/*
 * Backs the group editing panel of the face database. It loads the groups from the remote provider
 * into an observable list, and lets the user add, edit, delete and save a group through commands.
 * Editing works on a detached copy held in SelectedFaceGroup, so changes reach the listed group
 * only after a successful save, and IsInEditMode switches the editor on and off. Saving chooses
 * between adding and updating by whether the copy's Id is already in Groups, rejects a name used
 * by another group, calls the provider, then updates the list and raises GroupsUpdated.
 * ColorSetted passes the copy's colour to the view, and ShowErrorInfo reports name clashes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Gardalor.GUI;
using FaceRecognition.Client.Common;
using FaceRecognition.Common;
using GUISDK.Controls;
using GUISDK.Helpers;
using Localization;

namespace FaceRecognition.Client.FaceDatabase
{
    internal class FaceDatabaseGroupEditorVm : BaseViewModel
    {
        private readonly IFaceDatabaseRemoteProvider _faceDatabaseRemoteProvider;
        /// <summary>
        /// Raised after a group has been added, updated or removed both on the provider and in
        /// Groups, so listeners can refresh.
        /// </summary>
        public event Action GroupsUpdated;
        /// <summary>
        /// Carries a brush built from the colour of the group being edited or added; the groups
        /// editor view hands it to its colour picker.
        /// </summary>
        public event Action<SolidColorBrush> ColorSetted;
        /// <summary>
        /// Raised with a message when a save is refused because another group already uses the same
        /// name.
        /// </summary>
        public event Action<string> ShowErrorInfo;

        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }

        public FaceDatabaseGroupVm SelectedFaceGroup
        {
            get { return NotifyPropertyGet(() => SelectedFaceGroup); }
            set { NotifyPropertySet(() => SelectedFaceGroup, value); }
        }

        public ObservableCollection<FaceDatabaseGroupVm> Groups
        {
            get { return NotifyPropertyGet(() => Groups); }
            private set { NotifyPropertySet(() => Groups, value); }
        }

        public ICommand EditGroupCommand { get; }
        public ICommand DeleteGroupCommand { get; }
        public ICommand AddGroupCommand { get; }
        public ICommand CancelEditingCommand { get; }
        public ICommand SaveGroupCommand { get; }

        public FaceDatabaseGroupEditorVm(IFaceDatabaseRemoteProvider faceDatabaseRemoteProvider)
        {
            _faceDatabaseRemoteProvider = faceDatabaseRemoteProvider;
            SaveGroupCommand = new RelayCommand(SaveGroup);
            CancelEditingCommand = new RelayCommand(CancelEditing);
            AddGroupCommand = new RelayCommand(AddGroup);
            DeleteGroupCommand = new RelayCommand(DeleteGroupAsync);
            EditGroupCommand = new RelayCommand(EditGroup);
            Groups = new ObservableCollection<FaceDatabaseGroupVm>();
            // Loading is started but not awaited, so the constructor returns with Groups still
            // empty, and the list fills when the provider answers.
            LoadGroupsAsync();
        }
        

        private async void LoadGroupsAsync()
        {
            Groups.Clear();

            try
            {
                var faceGroups  =await _faceDatabaseRemoteProvider.GetGroupsAsync();
                // Each loaded group gets a double-click command that opens the editor; EditGroup
                // reads SelectedFaceGroup, so the double-clicked row must already be selected.
                foreach (var studentVm in faceGroups.Select(faceGroup => new FaceDatabaseGroupVm(faceGroup)
                {
                    DoubleClickCommand = new RelayCommand(EditGroup)
                }))
                {
                    Groups.Add(studentVm);
                }
            }
            catch (FaceCommandLicenseException e)
            {
                // Failures, licence-related or not, are only logged, and Groups keeps whatever
                // entries were added before the error.
                LogManager.LogException(e, nameof(LoadGroupsAsync));
            }
            catch (Exception e)
            {
                LogManager.LogException(e, nameof(LoadGroupsAsync));
            }
        }

        private void CancelEditing(object o)
        {
            // Dropping the copy in SelectedFaceGroup discards every unsaved change, because the
            // listed group was never modified.
            IsInEditMode = false;
            SelectedFaceGroup = null;
        }

        private void EditGroup(object o)
        {
            var selectedGroup = SelectedFaceGroup;
            if (selectedGroup == null) return;
            // A fresh view model built from the same FaceGroup is edited instead of the listed
            // one. Name, colour and alarm flag are copied from the list entry because a save
            // updates those properties but leaves its Group as it was.
            SelectedFaceGroup = new FaceDatabaseGroupVm(selectedGroup.Group)
            {
                Name = selectedGroup.Name,
                ArgbColor = selectedGroup.ArgbColor,
                IsAlarm = selectedGroup.IsAlarm,
                DoubleClickCommand = new RelayCommand(EditGroup)
            };
            var brushColor = new SolidColorBrush(BrushColorIntConverterHelper.GetColorFromInt(SelectedFaceGroup.ArgbColor));
            // The view sets its colour picker from this brush, so the picker starts at the group's
            // current colour.
            ColorSetted?.Invoke(brushColor);
            IsInEditMode = true;
        }

        private void AddGroup(object o)
        {
            // A new Guid guarantees SaveGroup finds no match in Groups and takes the add path; a
            // colour of -1 is shown as transparent by FaceDatabaseGroupVm.
            var faceGroup = new FaceGroup(Guid.NewGuid(), string.Empty, -1, false);
            SelectedFaceGroup = new FaceDatabaseGroupVm(faceGroup)
            {
                DoubleClickCommand = new RelayCommand(EditGroup)
            };
            var brushColor = new SolidColorBrush(BrushColorIntConverterHelper.GetColorFromInt(SelectedFaceGroup.ArgbColor));
            ColorSetted?.Invoke(brushColor);
            IsInEditMode = true;
        }

        private async void DeleteGroupAsync(object o)
        {
            var faceGroup = SelectedFaceGroup;
            if(faceGroup == null) return;
            // Nothing is removed unless the user confirms in a dialog owned by the active window.
            if (!McMessageBox.ConfirmDlg(AncestorHelper.FindActiveWindow(), string.Format(Strings.FaceRecognitionPlugin.Catalog.SureRemoveGroup, faceGroup.Name))) return;
            // Matching by Id lets an edit copy in SelectedFaceGroup delete its listed original,
            // while a new group that was never saved has no match and nothing is sent.
            var group = Groups.FirstOrDefault(a => a.Id == faceGroup.Id);
            if (group == null) return;
            try
            {
                // The local entry is removed only after the provider call completes, so on failure
                // the list stays as it was.
                await _faceDatabaseRemoteProvider.RemoveGroupsAsync(new System.Collections.Generic.List<Guid> { group.Id });
                Groups.Remove(group);
                GroupsUpdated?.Invoke();
            }
            catch (FaceCommandLicenseException e)
            {
                LogManager.LogException(e, nameof(DeleteGroupAsync));
            }
            catch (Exception e)
            {
                LogManager.LogException(e, nameof(DeleteGroupAsync));
            }
        }

        private void SaveGroup(object o)
        {
            IsInEditMode = false;
            // SelectedFaceGroup must be set by AddGroup or EditGroup before saving. An Id missing
            // from Groups marks a group created by AddGroup, and an Id already present marks an
            // edit copy.
            var forAdding = Groups.FirstOrDefault(a => a.Id == SelectedFaceGroup.Id) == null;
            var createdFaceGroup = new FaceGroup(SelectedFaceGroup.Id, SelectedFaceGroup.Name, SelectedFaceGroup.ArgbColor, SelectedFaceGroup.IsAlarm);
            if (forAdding)
            {
                // Both save paths run without being awaited, and edit mode is already off when
                // they start.
                AddNewGroupAsync(createdFaceGroup);
            }
            else
            {
                UpdateGroupAsync(createdFaceGroup);
            }
        }

        private async void AddNewGroupAsync(FaceGroup faceGroup)
        {
            try
            {
                // Names are compared exactly, case included. A clash with any other group stops
                // the save before the provider is called, leaving SelectedFaceGroup set and the
                // editor closed.
                if (Groups.Any(gr => gr.Name == faceGroup.Name && gr.Id != faceGroup.Id))
                {
                    ShowErrorInfo?.Invoke(Strings.AutoVPRSPlugin.CarCatalog.ErorrTheSameGroupName);
                    return;
                }
                await _faceDatabaseRemoteProvider.AddGroupsAsync(new System.Collections.Generic.List<FaceGroup> { faceGroup });
                // The edited view model itself joins the list, rather than a new one built from
                // faceGroup.
                Groups.Add(SelectedFaceGroup);
                SelectedFaceGroup = null;
                GroupsUpdated?.Invoke();
            }
            catch (FaceCommandLicenseException e)
            {
                LogManager.LogException(e, nameof(AddNewGroupAsync));
            }
            catch (Exception e)
            {
                LogManager.LogException(e, nameof(AddNewGroupAsync));
            }
        }

        private async void UpdateGroupAsync(FaceGroup faceGroup)
        {
            try
            {
                if (Groups.Any(gr => gr.Name == faceGroup.Name && gr.Id != faceGroup.Id))
                {
                    ShowErrorInfo?.Invoke(Strings.AutoVPRSPlugin.CarCatalog.ErorrTheSameGroupName);
                    return;
                }
                await _faceDatabaseRemoteProvider.UpdateGroupsAsync(new System.Collections.Generic.List<FaceGroup> { faceGroup });
                // The listed entry with the same Id receives the edited colour, alarm flag and
                // name; setting ArgbColor also rebuilds its brush.
                var groupForEGiting = Groups.FirstOrDefault(a => a.Id == SelectedFaceGroup.Id);
                if (groupForEGiting == null) return;
                groupForEGiting.ArgbColor = SelectedFaceGroup.ArgbColor;
                groupForEGiting.IsAlarm = SelectedFaceGroup.IsAlarm;
                groupForEGiting.Name = SelectedFaceGroup.Name;
                SelectedFaceGroup = null;
                GroupsUpdated?.Invoke();
            }
            catch (FaceCommandLicenseException e)
            {
                LogManager.LogException(e, nameof(UpdateGroupAsync));
            }
            catch (Exception e)
            {
                LogManager.LogException(e, nameof(UpdateGroupAsync));
            }
        }
    }
}
