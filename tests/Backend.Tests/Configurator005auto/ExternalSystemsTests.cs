using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Backend.Tests.Configurator005b;
using Configurator.TabAutomation;
using Configurator.TabAutomation.ExternalSystems;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using Gardalor;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using GUISDK;
using Xunit;

namespace Backend.Tests.Configurator005auto
{
    /// <summary>The external systems (event processors) that the automation tab offers a channel, and their attachment.</summary>
    public class ExternalSystemsTests
    {
        [Fact]
        public void TheRegisteredProcessorsAreListedAndAttachedToTheChannel()
        {
            PluginManager.Instance.RegisterEventProcessor(typeof(TurnstileProcessor));
            var listed = new EventProcessorsProvider().GetEventProcessors().Single(p => p.ProcessorType == typeof(TurnstileProcessor));
            Assert.Equal("Turnstiles", listed.DisplayName);

            var channel = new SecChannel { Id = Guid.NewGuid() };
            var settings = new ChannelEventProcessorsSettings(channel);
            var id = listed.ProcessorType.GUID;
            settings.AddAttachedEventProcessor(id);
            settings.AddEmptyEventProcessorSettings(id);
            Assert.True(settings.IsEventProcessorAttached(id));

            // Attached without settings yet: the entry is there and holds nothing.
            Assert.True(settings.TryGetSettings(id, out var stored));
            Assert.Null(stored);
            settings.ReplaceSettings(id, new byte[] { 1, 2 });
            Assert.True(settings.TryGetSettings(id, out stored));
            Assert.Equal(new byte[] { 1, 2 }, stored);

            settings.RemoveAttachedEventProcessor(id);
            settings.RemoveEventProcessorSettings(id);
            Assert.False(settings.IsEventProcessorAttached(id));
            Assert.False(settings.HasEventProcessorSettings(id));
        }

        [Fact]
        public void ACameraChosenInTheTabsTreeGetsItsScenariosTasksAndExternalSystems()
        {
            PluginManager.Instance.RegisterEventProcessor(typeof(TurnstileProcessor));
            var config = new CommonConfig();
            var gate = new SecChannel { Id = Guid.NewGuid(), Name = "Gate" };
            config.ChannelsConfig.RootSecObject.channels.Add(gate);
            config.ChannelsConfig.SecChannels.Add(gate);
            var vm = new AutomationVm(config, null, new DeviceInfoProvider(), null, new Configurator.TabCameras.TabAnalyze.PluginSettings(config), new UserMessages(), null, null, true);

            // A camera's line as the tab's channels tree (GUI's ChannelsTreeBuilder) makes it.
            vm.SelectionChanged(new ChannelTreeViewModel(gate, TreeItemType.Channel));

            Assert.NotNull(vm.ScenarioListVm);
            Assert.NotNull(vm.ScheduledTaskSettingsVm);
            vm.ExternalSystemsVm.ExternalSystems.First(s => s.Name == "Turnstiles").IsActive = true;
            Assert.Equal(new[] { typeof(TurnstileProcessor).GUID }, gate.AttachedEventProcessors);
        }

        [Fact]
        public void ASitesExternalSystemIsSwitchedOnItsChannels_AChannelThatHadItKeepsItsSettings()
        {
            var id = typeof(TurnstileProcessor).GUID;
            var had = new SecChannel { Id = Guid.NewGuid() };
            had.AttachedEventProcessors.Add(id);
            had.EventProcessorsSettings[id] = new byte[] { 7 };
            var fresh = new SecChannel { Id = Guid.NewGuid() };
            var channels = new List<SecChannel> { had, fresh };
            var site = new ObjectSettings(channels, "Site", null, new CommonConfig(), null).ChannelEventProcessorsSettings;
            PluginManager.Instance.RegisterEventProcessor(typeof(TurnstileProcessor));
            var item = new ExternalSystemItem(new EventProcessorsProvider().GetEventProcessors().First(p => p.ProcessorType == typeof(TurnstileProcessor)),
                site, new Configurator.TabCameras.TabAnalyze.PluginSettings(new CommonConfig()));

            item.IsActive = true;

            Assert.All(channels, c => Assert.Equal(new[] { id }, c.AttachedEventProcessors));
            Assert.Equal(new byte[] { 7 }, had.EventProcessorsSettings[id]);
            Assert.True(fresh.EventProcessorsSettings.ContainsKey(id));

            site.ReplaceSettings(id, new byte[] { 1 });
            Assert.All(channels, c => Assert.Equal(new byte[] { 1 }, c.EventProcessorsSettings[id]));
            item.IsActive = false;
            Assert.All(channels, c => Assert.Empty(c.AttachedEventProcessors));
            Assert.All(channels, c => Assert.Empty(c.EventProcessorsSettings));
        }

        [Guid("7A41C0E2-5B9D-4C3F-9E1A-2D8B6F0C4E33")]
        [PluginGUIName("Turnstiles")]
        public class TurnstileProcessor : EventProcessor
        {
            public override void Initialize(PluginSettings settings)
            {
            }

            public override PluginSettings SetSettings(PluginSettings settings)
            {
                return settings;
            }

            public override void Dispose()
            {
            }
        }
    }
}
