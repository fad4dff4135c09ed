using System;
using System.Reflection;
using Configurator;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.TabApplying;
using Configurator.TabCameras;
using Configurator.TabPlans;
using Configurator.TabProfiles;
using Configurator.TabPermissions;
using Configurator.TabServers;
using Configurator.TabAutomation;
using Gardalor;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005start
{
    /// <summary>
    /// The main editor's forced section switches (the archive of a server asked from the cameras, a camera asked from
    /// elsewhere) close the editor shown, even when it already shows that section: the old editor is saved and disposed
    /// before the new one takes its place.
    /// </summary>
    public class EditorSwitchTests
    {
        private class Factory : IViewModelsFactory
        {
            public CommonConfigCopyHolder Holder;
            public ConfiguratorServerInfo ServerInfo;
            public IServersViewModelsFactory ServersViewModelsFactory => null;
            public IPermissionsViewModelsFactory PermissionsViewModelsFactory => null;
            public ICamerasViewModelsFactory CamerasViewModelsFactory => null;

            public ApplyingConfigVm CreateApplyingConfigVm()
            {
                return new ApplyingConfigVm(Holder, new UserGroup(), new DisabledFeaturesInfo(), ServerInfo, null, null, null, null, true);
            }

            public ServersConfigEditorVm CreateServersConfigEditorVm(Action finishLoading)
            {
                var vm = new ServersConfigEditorVm();
                vm.Initialize(null, finishLoading);
                return vm;
            }

            public ChannelsConfigEditorVm CreateChannelsConfigEditorVm(IDeviceInfoProvider deviceInfoProvider, CommonConfigEditorVm commonConfigEditorVm, Action finishLoading)
            {
                var vm = new ChannelsConfigEditorVm();
                vm.Initialize(deviceInfoProvider, new DisabledFeaturesInfo(), ServerInfo, Holder.CommonConfig, commonConfigEditorVm, null, true, finishLoading, null, null);
                return vm;
            }

            public AutomationVm CreateAutomationVm(Action finishLoading, IDeviceInfoProvider deviceInfoProvider) => throw new NotSupportedException();
            public ProfileGridToursEditorVm CreateProfileGridToursEditorVm(Action finishLoading) => throw new NotSupportedException();
            public PlansEditorVm CreatePlansEditorVm(Action finishLoading) => throw new NotSupportedException();
            public PermissionsEditorVm CreatePermissionsEditorVm(Action finishLoading) => throw new NotSupportedException();
        }

        private static CommonConfigEditorVm CreateEditor()
        {
            var config = new CommonConfig();
            // A user without rights to either section: the editor starts on no section and builds nothing in the background.
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "user", Password = "", Group = new UserGroup() });
            var holder = new CommonConfigCopyHolder();
            holder.UpdateCommonConfigAsync(config);
            var serverInfo = new ConfiguratorServerInfo(Guid.NewGuid(), new Credentials("127.0.0.1", 1, "user", "", UserType.Local));
            var factory = new Factory { Holder = holder, ServerInfo = serverInfo };
            return new CommonConfigEditorVm(serverInfo, new DisabledFeaturesInfo(), null, null, holder, null, null, null, true, null, factory, null);
        }

        [Fact]
        public void ArchiveAskedTwice_DisposesTheServersEditorItReplaces()
        {
            var editor = CreateEditor();
            editor.ConfigureArchive(Guid.NewGuid());
            var first = Assert.IsType<ServersConfigEditorVm>(editor.CurrentEditorVm);
            var raised = false;
            first.CameraChanged += id => raised = true;

            editor.ConfigureArchive(Guid.NewGuid());

            Assert.NotSame(first, editor.CurrentEditorVm);
            first.NotifyCameraChanged(Guid.NewGuid());
            Assert.False(raised);
            Assert.Equal(ConfigStages.ServersConfiguration, editor.CurrentStage);
        }

        [Fact]
        public void CameraAskedWhileCamerasShown_DetachesAndDisposesTheCamerasEditorItReplaces()
        {
            var editor = CreateEditor();
            editor.ConfigureArchive(Guid.NewGuid());
            var servers = (ServersConfigEditorVm)editor.CurrentEditorVm;
            servers.NotifyCameraChanged(Guid.NewGuid());
            var first = Assert.IsType<ChannelsConfigEditorVm>(editor.CurrentEditorVm);
            var detached = false;
            first.NeedDetachOldEvents += () => detached = true;

            // The next camera asked while the cameras are shown (the stage creator hands on every camera change).
            var creator = (ConfigStagesCreator)typeof(CommonConfigEditorVm)
                .GetField("_configStagesCreator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor);
            creator.NotifyCameraChanged(Guid.NewGuid());

            Assert.NotSame(first, editor.CurrentEditorVm);
            Assert.True(detached);
            Assert.Equal(ConfigStages.ChannelsConfiguration, editor.CurrentStage);
        }
    }
}
