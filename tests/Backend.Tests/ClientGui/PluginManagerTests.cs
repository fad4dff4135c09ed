using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Action_;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Backend.Tests.ClientGui
{
    public class PluginManagerTests
    {
        [Fact]
        public void PluginsOfAFolderAreInitializedAndTheirRegistrationsKept()
        {
            // The plug-ins below live in this test assembly: a copy of it in a folder is a plug-in folder.
            var folder = Path.Combine(Path.GetTempPath(), "plugins-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            var assembly = typeof(SamplePlugin).Assembly.Location;
            File.Copy(assembly, Path.Combine(folder, Path.GetFileName(assembly)));
            try
            {
                var manager = new PluginManager();
                manager.LoadPlugins(folder);

                // The failing plug-in does not keep the other one from registering.
                Assert.True(manager.Plugins.ContainsKey(SamplePlugin.PluginId));
                Assert.True(manager.Plugins.ContainsKey(FailingPlugin.PluginId));

                var ev = manager.EventDescriptions[typeof(SampleEvent).GUID];
                Assert.Equal("Samples.SampleEvent", ev.GUIName);
                Assert.True(ev.NotUseInScenarios);
                Assert.IsType<EventGeneratesAlarmByDefault>(Assert.Single(ev.ActionsByDefault));

                var serverAction = manager.ServerActionTypes[typeof(SampleServerAction).GUID];
                Assert.Equal("Send report", serverAction.GUIName);
                Assert.False(serverAction.IsUsedInScenarios);
                Assert.False(manager.ServerActionTypes.ContainsKey(typeof(SampleClientAction).GUID));
                Assert.True(manager.ClientActionTypes[typeof(SampleClientAction).GUID].IsUsedInScenarios);

                var client = manager.AvailableClientPlugins[new Guid(SampleAnalystClient.AnalystId)];
                Assert.Equal("Samples.AnalystName", client.PluginName);
                Assert.True(client.ShowProperties);
                Assert.False(client.IsSettingsRequired);
                Assert.Equal(new List<Guid> { new Guid(SampleAnalystClient.AnalystId) }, manager.MenuItems[typeof(SampleAnalystClient)]);
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }
    }

    public class SamplePlugin : IPlugin
    {
        public static readonly Guid PluginId = new Guid("0B6E5B0C-4F0C-4A57-9D1B-5A3D2D9F6C11");
        public Guid Id { get { return PluginId; } }
        public string Name { get { return "Sample"; } }
        public string Manufacturer { get { return "Tests"; } }

        public void Initialize(IPluginHost host)
        {
            var analysts = new List<Guid> { new Guid(SampleAnalystClient.AnalystId) };
            host.RegisterExternalEvent(typeof(SampleEvent));
            host.RegisterExternalAction(typeof(SampleServerAction));
            host.RegisterExternalAction(typeof(SampleClientAction));
            host.RegisterAnalystClient(typeof(SampleAnalystClient));
            host.RegisterMenuItem(typeof(SampleAnalystClient), analysts);
        }
    }

    internal class FailingPlugin : IPlugin
    {
        public static readonly Guid PluginId = new Guid("6C1E4B90-28D4-4C52-A3E2-0F0BB1E1C0A2");
        public Guid Id { get { return PluginId; } }
        public string Name { get { return "Failing"; } }
        public string Manufacturer { get { return "Tests"; } }
        public void Initialize(IPluginHost host) { throw new InvalidOperationException("fails on purpose"); }
    }

    [Guid("A33B0B5E-3E33-4B0E-8A0E-0E2C7A6B1D01")]
    [EventLocalizedName("Samples.SampleEvent")]
    [EventNotUseInScenarios]
    [EventGeneratesAlarmByDefault]
    public class SampleEvent { }

    [Guid("B7B8C0C1-11A2-4E6F-9D4C-2E6B3A1C5D02")]
    [ActionGUIName("Send report")]
    [ActionNotUsedInScenarios]
    public class SampleServerAction { }

    [Guid("C1D2E3F4-5A6B-4C7D-8E9F-0A1B2C3D4E03")]
    [ActionTargetHost(ActionTarget.Client)]
    public class SampleClientAction { }

    [Guid(AnalystId)]
    [PluginGUILocalizedName("Samples.AnalystName")]
    [PluginHasSettings]
    public class SampleAnalystClient
    {
        public const string AnalystId = "D4E5F6A7-B8C9-4D0E-9F1A-2B3C4D5E6F04";
    }
}
