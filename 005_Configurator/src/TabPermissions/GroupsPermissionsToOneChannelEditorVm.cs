/*
 * Edits one channel's real-time, archive and configure rights for each user group, shown as a list
 * of group items with a header item at index 0 that is built over the same collection. The
 * constructor fills the list from the settings object. Each item change is either saved at once,
 * when immediate apply was requested, or left for OK, which saves the whole list. For camera group
 * settings, each item change also hands the validator a fresh validation object, and the
 * validator's status events are surfaced through PermissionValidationResult.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardalor.Config;
using Configurator.SettingsValidator;
using Configurator.TabCameras;
using GUISDK.GuiEngine;
using GUISDK.Validators;

namespace Configurator.TabPermissions
{
    [View(typeof(GroupsPermissionsToOneChannelEditor))]
    internal class GroupsPermissionsToOneChannelEditorVm : ViewModelWithOkCancelOptions
    {
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IPermissionsToOneChannelSettings _permissionsToOneChannelSettings;
        private readonly ApplyingChannelsCountValidator _permissionValidator;
        /// <summary>
        /// When true, rights changes are written to the settings as they happen instead of only
        /// when OK is pressed.
        /// </summary>
        private readonly bool _applyChangesImmidiate;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;

        public ObservableCollection<UserGroupItemVm> Groups { get; }

        public bool ShowHeader
        {
            get { return NotifyPropertyGet(() => ShowHeader); }
            set { NotifyPropertySet(() => ShowHeader, value); }
        }

        public ValidationResult PermissionValidationResult
        {
            get { return NotifyPropertyGet(() => PermissionValidationResult); }
            set { NotifyPropertySet(() => PermissionValidationResult, value); }
        }
        public bool IsCameraGroupSettings
        {
            get { return NotifyPropertyGet(() => IsCameraGroupSettings); }
            set { NotifyPropertySet(() => IsCameraGroupSettings, value); }
        }

        public bool IsConfigureVisible
        {
            get { return NotifyPropertyGet(() => IsConfigureVisible); }
            set { NotifyPropertySet(() => IsConfigureVisible, value); }
        }

        public GroupsPermissionsToOneChannelEditorVm(
            Guid selectedGroupId,
            DisabledFeaturesInfo disabledFeaturesInfo,
            IPermissionsToOneChannelSettings permissionsToOneChannelSettings,
            bool applyChangesImmidiate,
            string header,
            BasicCameraSettingsVm basicCameraSettingsVm = null)
            : base(header)
        {
            _permissionsToOneChannelSettings = permissionsToOneChannelSettings;
            _applyChangesImmidiate = applyChangesImmidiate;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _basicCameraSettingsVm = basicCameraSettingsVm;

            // Without camera settings this stays false, so item changes never reach
            // UpdateValidator.
            IsCameraGroupSettings = basicCameraSettingsVm?.IsGroupSettings ?? false;

            ShowHeader = true;

            Groups = new ObservableCollection<UserGroupItemVm>();

            _permissionValidator = new ApplyingChannelsCountValidator();
            _permissionValidator.ValidationStatusChanged += OnValidationStatusChanged;

            // BuildTree copies this value into every item, so it must be set before BuildTree
            // runs.
            IsConfigureVisible = !_disabledFeaturesInfo.IsServiceAvailableFeaturesExpired();
            BuildTree(selectedGroupId);
        }
        protected override Task<bool> TryProcessOkAsync()
        {
            ApplyChanges();
            return Task.FromResult(true);
        }

        public void ApplyChanges()
        {
            // The list passed here includes the header item at index 0 along with the group items.
            _permissionsToOneChannelSettings.SaveChanges(Groups.ToList());
        }

        private void BuildTree(Guid selectedGroupId)
        {
            Groups.Clear();
            
            var sortedUserGroups = _permissionsToOneChannelSettings.GetSortedUserGroups();
            foreach (var userGroup in sortedUserGroups)
            {
                // Admin groups are left out while the service-available features have not expired,
                // and are listed only once those features have expired.
                if (userGroup.IsAdmin && !_disabledFeaturesInfo.IsServiceAvailableFeaturesExpired())
                    continue;

                var isGrantedRtForGroup = _permissionsToOneChannelSettings.IsGrantedRtForGroup(userGroup);
                var isGrantedArchiveForGroup = _permissionsToOneChannelSettings.IsGrantedArchiveForGroup(userGroup);
                var isGrantedConfigureForGroup = _permissionsToOneChannelSettings.IsGrantedConfigureForGroup(userGroup);
                var isSelected = userGroup.Id == selectedGroupId;
                // An item is editable only when the features have not expired and the group is an
                // admin group.
                var isReadOnly = _disabledFeaturesInfo.IsServiceAvailableFeaturesExpired() || !userGroup.IsAdmin;

                var item = new UserGroupItemVm(userGroup.Name, userGroup.Id, false, isSelected, isReadOnly)
                {
                    IsConfigureAvailable = userGroup.IsJuniorAdmin,
                    IsConfigureVisible = IsConfigureVisible
                };
                // The rights are assigned after the item is added, and the change handler is
                // attached only afterwards, so these initial values trigger neither a save nor
                // validation.
                Groups.Add(item);
                item.RealTimeRightIsActive = isGrantedRtForGroup;
                item.ArchiveRightIsActive = isGrantedArchiveForGroup;
                item.ConfigureRightIsActive = isGrantedConfigureForGroup;

                item.RightIsActiveChanged += OnGroupRightIsActiveChanged;
            }

            // The header is created only after every group item is in the collection, and it is
            // then inserted first so it heads the list; its Configure column is always available.
            var headerItem = new HeaderUserGroupItemVm(Groups)
            {
                IsConfigureAvailable = true,
                IsConfigureVisible = IsConfigureVisible
            };
            headerItem.RightIsActiveChanged += HeaderItemOnRightIsActiveChanged;
            Groups.Insert(0, headerItem);
        }

        private void HeaderItemOnRightIsActiveChanged(UserGroupItemVm userGroupItemVm)
        {
            // A header change saves the whole list, including the header, rather than a single
            // item.
            if (_applyChangesImmidiate)
            {
                ApplyChanges();
            }
        }

        private void OnGroupRightIsActiveChanged(UserGroupItemVm userGroupItemVm)
        {
            if (_applyChangesImmidiate)
            {
                // Only the item that changed is saved.
                _permissionsToOneChannelSettings.SaveChanges(userGroupItemVm);
            }

            // Validation is refreshed only for camera group settings.
            if (IsCameraGroupSettings)
            {
                UpdateValidator();
            }
        }

        private void OnValidationStatusChanged(ValidationResult validationResult)
        {
            PermissionValidationResult = validationResult;
        }

        private void UpdateValidator()
        {
            if (_basicCameraSettingsVm == null)
                return;

            // A new multi-channel validator over the current settings is built on every call, so
            // each check sees the latest saved state.
            var permissionsMultiChannelValidator = new PermissionsMultiChannelValidator(
                _permissionsToOneChannelSettings);

            var validationObject = new EnabledFeatureSettings(true, 
                _basicCameraSettingsVm, 
                permissionsMultiChannelValidator);

            // Any status change the validator raises arrives in OnValidationStatusChanged.
            _permissionValidator.UpdateValidationObject(validationObject);
        }
    }
}
