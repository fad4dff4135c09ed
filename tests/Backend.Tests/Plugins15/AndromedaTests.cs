using System;
using Andromeda;
using Gardalor.Action_;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>The external action of 039 as the client's plug-in manager registers it and a scenario runs it.</summary>
    public class AndromedaTests
    {
        [Fact]
        public void The_action_is_offered_to_server_scenarios_and_runs_without_settings()
        {
            var manager = new PluginManager();
            manager.LoadPlugins(typeof(AndromedaExternalAction).Assembly);

            var description = manager.ServerActionTypes[typeof(AndromedaExternalAction).GUID];
            Assert.Equal("AndromedaExternalAction", description.GUIName);
            Assert.True(description.IsUsedInScenarios);
            var action = (ExternalAction)Activator.CreateInstance(description.ActionType);
            action.Initialize(null);
            Assert.True(action.IsConfigurated);
            action.Run(null);
        }
    }
}
