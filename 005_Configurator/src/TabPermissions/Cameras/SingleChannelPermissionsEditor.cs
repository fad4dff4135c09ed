/*
 * Opens an OK/Cancel window for editing group permissions on one channel. The config,
 * disabled-features info and window presenter come from the constructor and are shared by every
 * call. OpenEditor checks that the channel exists and wraps it in PermissionsToOneChannelSettings.
 * It then builds the editor view model with the given group id and a localized header containing
 * the channel name, and raises SettingsApplied when that view model reports SuccesfullyOk.
 */
using System;
using Gardalor;
using Gardalor.Config;
using GUISDK.GuiEngine;
using Localization.Strings;

namespace Configurator.TabPermissions.Cameras
{
    internal class SingleChannelPermissionsEditor
    {
        private readonly CommonConfig _config;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly IWindowPresenter _windowPresenter;

        public SingleChannelPermissionsEditor(CommonConfig config, DisabledFeaturesInfo disabledFeaturesInfo, IWindowPresenter windowPresenter)
        {
            _config = config;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            _windowPresenter = windowPresenter;
        }

        public event Action SettingsApplied;
        
        public void OpenEditor(Guid channelId, Guid selectedGroupId)
        {
            // Throws GardalorException instead of opening an editor for a channel id that the
            // config does not contain.
            if (!_config.ChannelsConfig.HasSecChannel(channelId))
                throw new GardalorException("Channel for edit permissions not found in config.");
            var perimmissionsToChannelSettings = new PermissionsToOneChannelSettings(channelId, _config);
            var channelCfg = _config.ChannelsConfig.GetChannel(channelId);
            var header = string.Format(Localization.Strings.Configurator.PermissionsEditor.RigthOnSystemRigth, channelCfg.Name);                
            var childVm = new GroupsPermissionsToOneChannelEditorVm(selectedGroupId, _disabledFeaturesInfo, perimmissionsToChannelSettings, false, header, null) {ShowHeader = true};
            childVm.SuccesfullyOk += () => { SettingsApplied?.Invoke(); };
            var options = new WindowPresenterOptions(false, default(WindowBottomButtons), false);
            _windowPresenter.ShowOkCancel(childVm, options);        
        }        
    }
}
