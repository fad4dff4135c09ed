using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;
using GeneralEditorStrings = Localization.Strings.Configurator.GeneralEditor;
using StagesControlStrings = Localization.Strings.Configurator.StagesControl;

namespace Configurator
{
    /// <summary>
    /// The older shell's page (ConfiguratorMain's content): the stages bar on top, the help band under it and the
    /// editor of the chosen stage below, each editor made on the given configuration when its stage is chosen.
    /// </summary>
    public class CommonConfigEditor : UserControl, IDisposable, ICloseableContent
    {
        private readonly FrameDecodingService _frameDecodingService;
        private readonly DisabledFeaturesInfo _disabledFeaturesInfo;
        private readonly ContentControl _stageContent = new ContentControl();
        private ConfiguratorServerInfo _configuratorServerInfo;
        private CommonConfig _commonConfig;
        private CommonConfig _commonConfigCopy;

        public CommonConfigEditor(FrameDecodingService frameDecodingService, DisabledFeaturesInfo disabledFeaturesInfo)
        {
            _frameDecodingService = frameDecodingService;
            _disabledFeaturesInfo = disabledFeaturesInfo;
            Stages = new StagesControl();
            ConfiguratorHelp = new ConfiguratorHelpTool { Visibility = Visibility.Collapsed };
            var panel = new DockPanel();
            DockPanel.SetDock(Stages, Dock.Top);
            DockPanel.SetDock(ConfiguratorHelp, Dock.Top);
            panel.Children.Add(Stages);
            panel.Children.Add(ConfiguratorHelp);
            panel.Children.Add(_stageContent);
            Content = panel;
            Stages.StageChanged += (sender, e) => ShowStage(e.Value);
        }

        public StagesControl Stages { get; }

        public ConfiguratorHelpTool ConfiguratorHelp { get; }

        /// <summary>The configuration as it was last applied (the apply page hands it on after each apply).</summary>
        public CommonConfig CommonConfigCopy => _commonConfigCopy;

        public void Initialize(ConfiguratorServerInfo configuratorServerInfo, CommonConfig commonConfig)
        {
            _configuratorServerInfo = configuratorServerInfo;
            _commonConfig = commonConfig;
            UpdateCommonConfigCopy(commonConfig);
            Stages.CurrentStage = ConfigStages.ChannelEditor;
        }

        public void UpdateCommonConfigCopy(CommonConfig commonConfig)
        {
            _commonConfigCopy = commonConfig == null ? null : ConstructionHelper.CreateNewInstance(commonConfig);
        }

        public void ShowConfiguratorHelp(string header, string helpText, string buttonText, Action<object> buttonAction)
        {
            ConfiguratorHelp.Header = header;
            ConfiguratorHelp.HelpText = helpText;
            ConfiguratorHelp.ButtonText = buttonText;
            ConfiguratorHelp.ButtonAction = buttonAction;
            ConfiguratorHelp.ShowHelp();
        }

        public void HideConfiguratorHelp()
        {
            ConfiguratorHelp.HideHelp();
        }

        /// <summary>A configuration with cameras beyond the local source that was never applied: the help leads to the apply page.</summary>
        public void ShowSaveConfigHelpIfNeeded(bool hasOnlyLocalSourcesIp)
        {
            if (hasOnlyLocalSourcesIp || _commonConfig == null || _commonConfig.RevNum > 0)
                return;
            ShowConfiguratorHelp(StagesControlStrings.ApplySettingsPage, GeneralEditorStrings.ConfigWasntAppliedEarly,
                StagesControlStrings.ApplySettingsPage, o => Stages.CurrentStage = ConfigStages.SaveSettings);
        }

        private void ShowStage(ConfigStages stage)
        {
            (_stageContent.Content as IDisposable)?.Dispose();
            _stageContent.Content = null;
            switch (stage)
            {
                case ConfigStages.ChannelEditor:
                    var channelsEditor = new ChannelsConfigEditor(_frameDecodingService);
                    channelsEditor.Initialize(_configuratorServerInfo, _commonConfig);
                    _stageContent.Content = channelsEditor;
                    break;
                case ConfigStages.NodesEditor:
                    var serversEditor = new ServersConfigEditor(_disabledFeaturesInfo);
                    serversEditor.Initialize(_configuratorServerInfo, _commonConfig);
                    _stageContent.Content = serversEditor;
                    break;
                case ConfigStages.Permissions:
                    var usersEditor = new UsersListEditor();
                    usersEditor.Reinitialize(new ObservableCollection<UserGroup>(_commonConfig.UserGroups), _commonConfig);
                    _stageContent.Content = usersEditor;
                    break;
                case ConfigStages.Plans:
                    var plansEditor = new Plans.PlansEditor();
                    plansEditor.Initialize(_configuratorServerInfo, _commonConfig);
                    _stageContent.Content = plansEditor;
                    break;
                case ConfigStages.Views:
                    var mapsEditor = new MapsConfigEditor();
                    mapsEditor.Initialize(_configuratorServerInfo, _commonConfig);
                    _stageContent.Content = mapsEditor;
                    break;
                case ConfigStages.SaveSettings:
                    var generalEditor = new GeneralEditor(_configuratorServerInfo);
                    generalEditor.Initialize(_commonConfig);
                    _stageContent.Content = generalEditor;
                    break;
            }
        }

        /// <summary>The shell's window closes unless the chosen stage's editor refuses.</summary>
        public bool CanBeClosed => (_stageContent.Content as ICloseableContent)?.CanBeClosed ?? true;

        public void Dispose()
        {
            (_stageContent.Content as IDisposable)?.Dispose();
        }
    }
}
