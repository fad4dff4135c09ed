/*
 * Shows a read-only channel tree for the group last passed to ReBuildTree. When the tree raises
 * OpenPermissionEditorForChannel, it opens a single-channel permissions editor. After that editor
 * applies its settings, the tree is rebuilt for the same group id.
 */
namespace Configurator.TabPermissions.Cameras
{
    using System;
    using Gardalor.Config;
    using GUISDK.GuiEngine;
    using GUISDK.Helpers;
    using MelneDorSDK;

    internal class ReadOnlyCamerasTreeVm : BaseViewModel
    {
        private UserGroup _currentGroup;
        private readonly CommonConfig _config;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IWindowPresenter _windowPresenter;
        private PermissionsTreeBuilder _permissionsTreeBuilder;

        public ReadOnlyCamerasTreeVm(CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo, IWindowPresenter windowPresenter)
        {
            _config = config;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _windowPresenter = windowPresenter;
        }

        public bool AnyChannelsExist
        {
            get { return NotifyPropertyGet(() => AnyChannelsExist); }
            private set { NotifyPropertySet(() => AnyChannelsExist, value); }
        }

        public PermissionsTreeBuilder PermissionsTreeBuilder
        {
            get { return _permissionsTreeBuilder; }
            set
            {
                // The handler moves from the old builder to the new one, so a replaced builder no
                // longer opens editors here.
                if (_permissionsTreeBuilder != null)
                {
                    _permissionsTreeBuilder.OpenPermissionEditorForChannel -= OpenChannelPermissionsEditor;
                }

                _permissionsTreeBuilder = value;
                _permissionsTreeBuilder.OpenPermissionEditorForChannel += OpenChannelPermissionsEditor;
            }
        }

        public Guid LastSelectedGroupId { get; private set; }

        public void ReBuildTree(Guid currentGroupId)
        {
            // The id is stored before the lookup, so a later rebuild, from the view or after the
            // editor applies settings, retries the same id even if no group was found.
            LastSelectedGroupId = currentGroupId;
            _currentGroup = _config.GetGroupById(currentGroupId);
            // A missing group leaves _currentGroup null, which also makes
            // OpenChannelPermissionsEditor do nothing.
            if (_currentGroup == null)
                return;

            if (PermissionsTreeBuilder == null)
                return;

            // AnyChannelsExist is refreshed only once both a group and a builder are present.
            AnyChannelsExist = _config.ChannelsConfig.SecChannelsCount > 0;

            PermissionsTreeBuilder.BuildReadOnlyChannelsTree(_config, _currentGroup, _disabledFeaturesInfo);
        }

        private void OpenChannelPermissionsEditor(Guid channelId)
        {
            if (_currentGroup == null)
                return;

            var singleChannelVm = new SingleChannelPermissionsEditor(_config, _disabledFeaturesInfo, _windowPresenter);
            singleChannelVm.SettingsApplied += () => ReBuildTree(LastSelectedGroupId);
            // Nothing is opened above if no group was found by the last rebuild.
            singleChannelVm.OpenEditor(channelId, _currentGroup.Id);
        }
    }
}
