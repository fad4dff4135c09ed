using System;
using System.Collections.Generic;
using System.Linq;
using Configurator.Common;
using Configurator.TabAutomation;
using Gardalor.Config;
using Gardalor.Scenario;
using Gardalor.Schedule;
using GUISDK;
using Xunit;
using MainMenuStrings = Localization.Strings.Configurator.MainMenu;

namespace Backend.Tests.Configurator005auto
{
    /// <summary>The automation tab on a site: each camera's counts of tasks and scenarios, and clearing them on all the site's cameras.</summary>
    public class SiteToolsTests
    {
        [Fact]
        public void TheSitesCamerasAreCountedAndClearedTogether()
        {
            PluginManager.Instance.RegisterExternalEvent(typeof(ScenarioRulesTests.GateEvent));
            var config = new CommonConfig();
            var site = config.ChannelsConfig.RootSecObject;
            var gate = new SecChannel { Id = Guid.NewGuid(), Name = "Gate", DevTypeId = Guid.NewGuid() };
            gate.SheduledTasksList.Add(new ScheduledOnceOnlyTask("a", null));
            gate.SheduledTasksList.Add(new ScheduledOnceOnlyTask("b", null));
            gate.EventHandlers[typeof(ScenarioRulesTests.GateEvent).GUID] = new List<ScenarioAction> { new ScenarioAction() };
            // An event that the client does not know is not counted.
            gate.EventHandlers[Guid.NewGuid()] = new List<ScenarioAction>();
            var unset = new SecChannel { Id = Guid.NewGuid(), Name = "New" };
            unset.SheduledTasksList.Add(new ScheduledOnceOnlyTask("c", null));
            site.channels.Add(gate);
            site.channels.Add(unset);
            var messages = new Backend.Tests.Configurator005b.UserMessages();

            var vm = new AutomationVmForSecObject(config, null, null, messages, null, true);
            vm.SelectedItem = new ChannelTreeViewModel(site, TreeItemType.Object);

            Assert.Equal(new[] { "2", MainMenuStrings.CannotSet }, vm.CameraTasksInfos.Select(i => i.TasksCount));
            Assert.Equal(new[] { "1", MainMenuStrings.CannotSet }, vm.CameraScenarioInfos.Select(i => i.TasksCount));
            Assert.Contains(vm.AddedScenarios, s => s.ScenarioId == typeof(ScenarioRulesTests.GateEvent).GUID);

            vm.ClearAllTasksCommand.Execute(null);
            Assert.Empty(gate.SheduledTasksList);
            Assert.Empty(unset.SheduledTasksList);
            Assert.Equal("0", vm.CameraTasksInfos[0].TasksCount);

            vm.ClearAllScenarioCommand.Execute(null);
            Assert.Empty(gate.EventHandlers);
            Assert.Equal(new[] { MainMenuStrings.Success, MainMenuStrings.Success }, messages.Shown);
        }
    }
}
