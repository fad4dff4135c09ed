/*
 * Edits which channels a user group may view live and in the archive, using a tree built by a
 * PermissionsTreeBuilder assigned from outside. Reinitialize builds the tree and then loads the
 * group's single-permission flag, whose setter pushes the flag to every channel node and writes it
 * back to the group. SaveChanges reads the first node's real-time and archive leaves and allows or
 * forbids each configured channel to match.
 */
namespace Configurator.TabPermissions.Cameras
{
    using System.Linq;
    using Gardalor.Config;
    using GUISDK;
    using GUISDK.Helpers;
    using Localization.Strings.Configurator;
    using MelneDorSDK;

    internal class EditableSurveillanceCamerasTreeVm : BaseViewModel, IStage
    {
        private readonly UserGroup _currentGroup;
        private readonly CommonConfig _config;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;

        public EditableSurveillanceCamerasTreeVm(UserGroup currentGroup, CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            _currentGroup = currentGroup;
            _config = config;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            Name = PermissionsEditor.ObjectsAndCamerasHeader;
        }

        public string Name { get; }

        public bool IsStageChecked
        {
            get { return NotifyPropertyGet(() => IsStageChecked); }
            set { NotifyPropertySet(() => IsStageChecked, value); }
        }

        public bool IsOnePermissionForRtAndArchive
        {
            get { return NotifyPropertyGet(() => IsOnePermissionForRtAndArchive); }
            set
            {
                NotifyPropertySet(() => IsOnePermissionForRtAndArchive, value);
                // Runs on every assignment, including the one in Reinitialize, so the nodes are
                // updated even when the value is unchanged.
                ProcessOnePermission();
            }
        }

        public PermissionsTreeBuilder PermissionsTreeBuilder { get; set; }

        public void SaveChanges()
        {
            var allNodes = PermissionsTreeBuilder?.GetAllNodes<EditablePermissionsForChannelsTreeViewModel>();
            if (allNodes == null || allNodes.Count == 0)
                return;

            // Each channel in the config gets an explicit allow or forbid, so a channel missing
            // from the real-time leaves is forbidden.
            var publishLeafs = allNodes.First().GetRealTimeLeafs();
            foreach (var secChannel in _config.ChannelsConfig.SecChannels)
            {
                if (publishLeafs.Any(a => a.Id == secChannel.Id))
                {
                    _config.AllowRTchannel(secChannel.Id, _currentGroup);
                }
                else
                {
                    _config.ForbidRTchannel(secChannel.Id, _currentGroup);
                }
            }

            // Archive rights are decided separately, from the archive leaves, in the same way.
            var loadLeafs = allNodes.First().GetArchiveLeafs();
            foreach (var secChannel in _config.ChannelsConfig.SecChannels)
            {
                if (loadLeafs.Any(a => a.Id == secChannel.Id))
                {
                    _config.AllowArchiveChannel(secChannel.Id, _currentGroup);
                }
                else
                {
                    _config.ForbidArchiveChannel(secChannel.Id, _currentGroup);
                }
            }
        }

        public void Reinitialize()
        {
            if (_currentGroup == null)
                return;

            // With no channels, the tree is not built and the group's flag is not loaded into this
            // view model.
            if (_config.ChannelsConfig.SecChannels.Any() == false)
                return;

            PermissionsTreeBuilder?.BuildEditableChannelsTree(_config, _currentGroup, _disabledFeaturesInfo);
            // This must come after the build so that the new channel nodes receive the flag.
            IsOnePermissionForRtAndArchive = _currentGroup.IsOnePermission;
        }

        private void ProcessOnePermission()
        {
            var isOnePermission = IsOnePermissionForRtAndArchive;

            // Without a builder, the group's IsOnePermission is left unchanged even though the
            // property was set.
            if (PermissionsTreeBuilder == null)
                return;

            var channelsNodes = PermissionsTreeBuilder.GetAllNodes<EditablePermissionsForChannelsTreeViewModel>();
            foreach (var forChannelsTreeViewModel in channelsNodes)
            {
                forChannelsTreeViewModel.ChangeCheckBoxOnePermissionValue(isOnePermission);
            }

            _currentGroup.IsOnePermission = isOnePermission;
        }
    }
}
