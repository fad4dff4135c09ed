/*
 * Edits a user group's camera-configuration rights on two levels. A combobox offers five access
 * levels that map onto four group flags, and a channel tree's configure leaves decide, channel by
 * channel, whether the group may configure it. The constructor reads the group's flags and
 * preselects the matching level. PermissionsTreeBuilder must be assigned from outside before
 * Reinitialize can build the tree or SaveChanges can write channel rights; without it only the
 * combobox level is saved.
 */
namespace Configurator.TabPermissions.Cameras
{
    using System.Collections.Generic;
    using System.Linq;
    using Gardalor.Config;
    using Configurator.TabPermissions.SystemTree;
    using GUISDK;
    using GUISDK.Helpers;
    using Localization.Strings.Configurator;
    using MelneDorSDK;

    internal class EditableConfiguringCamerasTreeVm : BaseViewModel, IStage
    {
        private readonly CommonConfig _config;
        private readonly UserGroup _userGroup;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

        public EditableConfiguringCamerasTreeVm(CommonConfig config, UserGroup userGroup, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            _config = config;
            _userGroup = userGroup;
            _disabledFeaturesInfo = disabledFeaturesInfo;

            Name = PermissionsEditor.ObjectsAndCamerasHeader;

            // The combobox items are built only here, so later changes to the group's flags do not
            // update the selection.
            var systemRights = GetChannelsConfigureRights();
            SetSelectedChannelsConfigureRight(systemRights);
        }

        public string Name { get; }

        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        public PermissionsTreeBuilder PermissionsTreeBuilder { get; set; }

        public SystemPermissionsComboboxItem SelectedChannelsConfigureRight
        {
            get { return NotifyPropertyGet(() => SelectedChannelsConfigureRight); }
            set { NotifyPropertySet(() => SelectedChannelsConfigureRight, value); }
        }

        public List<SystemPermissionsComboboxItem> ChannelsConfigureRights { get; private set; }

        public void SaveChanges()
        {
            // Only the selected level's save action runs, and always with true. Each level's
            // action then writes all four flags.
            SelectedChannelsConfigureRight?.SystemRight.SaveRightAction(true, _userGroup);
            var allNodes = PermissionsTreeBuilder?.GetAllNodes<EditablePermissionsForChannelsTreeViewModel>();
            // The level is saved before this check, so it is kept even when no tree has been
            // built.
            if (allNodes == null || allNodes.Count == 0)
                return;

            // Every channel in the config is written: allowed if its id is among the first node's
            // configure leaves, otherwise forbidden. A channel absent from the tree therefore
            // loses the right.
            var publishLeafs = allNodes.First().GetConfigureLeafs();
            foreach (var secChannel in _config.ChannelsConfig.SecChannels)
            {
                if (publishLeafs.Any(a => a.Id == secChannel.Id))
                {
                    _config.AllowChannelToConfigure(secChannel.Id, _userGroup);
                }
                else
                {
                    _config.ForbidChannelToConfigure(secChannel.Id, _userGroup);
                }
            }
        }

        public void Reinitialize()
        {
            PermissionsTreeBuilder?.BuildEditableChannelsTree(_config, _userGroup, _disabledFeaturesInfo);
        }

        private void SetSelectedChannelsConfigureRight(List<SystemRight> channelsConfigureRights)
        {
            ChannelsConfigureRights = new List<SystemPermissionsComboboxItem>();
            foreach (var systemRight in channelsConfigureRights)
            {
                var right = new SystemPermissionsComboboxItem(systemRight.Name, systemRight);
                // IsChecked is this level's getter, evaluated on the group's flags as they are
                // now.
                right.IsChecked = systemRight.GetRightValue(_userGroup);
                ChannelsConfigureRights.Add(right);
            }

            // No item is selected if none reads as checked. The four flags match at most one of
            // the five combinations below; for example, add and remove without modify matches
            // none.
            SelectedChannelsConfigureRight =
                ChannelsConfigureRights.FirstOrDefault(right => right.IsChecked.HasValue && right.IsChecked.Value);
        }

        /// <summary>
        /// The list order is the combobox order. Each entry pairs a getter that tests the four
        /// flags with a setter that writes them.
        /// </summary>
        private List<SystemRight> GetChannelsConfigureRights()
        {
            return new List<SystemRight>
            {
                SystemRight.CreateComboboxRight(PermissionsEditor.NoAccess, (value, group) =>
                {
                    // NoAccess inverts the configure flag, so saving it with true calls
                    // SaveConfigureChannelsRight(false), which clears all four flags.
                    SaveConfigureChannelsRight(!value, group);
                }, group => !GetConfigureChannelsRight(group)),

                SystemRight.CreateComboboxRight(PermissionsEditor.OnlyAdd, SaveOnlyAddChannelsRight, GetOnlyAddChannelsRight),

                SystemRight.CreateComboboxRight(PermissionsEditor.OnlyModify, SaveModifyChannelsRight, GetModifyChannelsRight),

                SystemRight.CreateComboboxRight(PermissionsEditor.AddAndModify, SaveAddAndModifyChannelsRight, GetAddAndModifyChannelsRight),

                SystemRight.CreateComboboxRight(PermissionsEditor.FullAccess, SaveFullChannelsConfigureRight, GetFullChannelsConfigureRight)
            };
        }

        private bool GetAddAndModifyChannelsRight(UserGroup @group)
        {
            // Matches when configure, add and modify are allowed and removal is forbidden; for
            // example, flags true, true, true and false select this level.
            return @group.CanConfigureChannels && @group.CanModifyCameras && @group.CanAddCameras && @group.CanRemoveChannels == false;
        }
        private void SaveAddAndModifyChannelsRight(bool value, UserGroup @group)
        {
            // Saving false changes nothing; SaveChanges saves only the selected level, and only
            // with true.
            if (!value)
                return;

            @group.CanConfigureChannels = true;
            @group.CanAddCameras = true;
            @group.CanModifyCameras = true;
            @group.CanRemoveChannels = false;
        }

        private bool GetOnlyAddChannelsRight(UserGroup userGroup)
        {
            return userGroup.CanConfigureChannels && userGroup.CanAddCameras && userGroup.CanModifyCameras == false && userGroup.CanRemoveChannels == false;
        }
        private void SaveOnlyAddChannelsRight(bool value, UserGroup userGroup)
        {
            // With true, modify and remove are cleared, so add is the only flag set besides
            // configure. With false, only the add flag is cleared.
            if (value)
            {
                userGroup.CanConfigureChannels = true;
                userGroup.CanModifyCameras = false;
                userGroup.CanRemoveChannels = false;
            }

            userGroup.CanAddCameras = value;
        }

        private bool GetModifyChannelsRight(UserGroup userGroup)
        {
            return userGroup.CanConfigureChannels && userGroup.CanAddCameras == false && userGroup.CanModifyCameras && userGroup.CanRemoveChannels == false;
        }

        private void SaveModifyChannelsRight(bool value, UserGroup userGroup)
        {
            // Works like SaveOnlyAddChannelsRight with the add and modify flags swapped.
            if (value)
            {
                userGroup.CanConfigureChannels = true;
                userGroup.CanAddCameras = false;
                userGroup.CanRemoveChannels = false;
            }

            userGroup.CanModifyCameras = value;
        }

        private bool GetFullChannelsConfigureRight(UserGroup userGroup)
        {
            return userGroup.CanConfigureChannels && userGroup.CanModifyCameras && userGroup.CanAddCameras && userGroup.CanRemoveChannels;
        }

        private void SaveFullChannelsConfigureRight(bool value, UserGroup userGroup)
        {
            // False is ignored and leaves every flag as it was.
            if (value)
            {
                userGroup.CanAddCameras = true;
                userGroup.CanModifyCameras = true;
                userGroup.CanConfigureChannels = true;
                userGroup.CanRemoveChannels = true;
            }
        }

        private bool GetConfigureChannelsRight(UserGroup userGroup)
        {
            return userGroup.CanConfigureChannels;
        }

        private void SaveConfigureChannelsRight(bool value, UserGroup userGroup)
        {
            // Turning configuration off also clears the three dependent flags, while turning it on
            // sets only the configure flag.
            if (value == false)
            {
                userGroup.CanModifyCameras = false;
                userGroup.CanAddCameras = false;
                userGroup.CanRemoveChannels = false;
            }

            userGroup.CanConfigureChannels = value;
        }
    }
}
