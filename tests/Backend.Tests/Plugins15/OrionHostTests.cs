using System;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using Gardalor.Util;
using OrionPlugin;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>The security-system plug-in (020) loaded by the main server's plug-in host (its file manager from the host's factory), its processor on a channel.</summary>
    public class OrionHostTests
    {
        [Fact]
        public void A_new_row_of_the_system_s_log_reaches_the_archive_of_events()
        {
            var processorId = typeof(OrionEventProcessor).GUID;
            using (var database = new OrionPluginTests.Database())
            using (var folder = new ServerFolder())
            {
                folder.AddPlugin("020_OrionPlugin.dll");
                var channel = folder.AddChannel(string.Empty);
                channel.AttachedEventProcessors.Add(processorId);
                channel.EventProcessorsSettings[processorId] = SerializationHelper.Serialize(
                    new OrionSettings { Server = "127.0.0.1," + database.Port, DataBase = "Orion", User = "sa", Password = "secret" });
                database.Add(5, DateTime.Now, Guid.NewGuid(), "2");
                using (var server = new LicensedServer(folder))
                    Assert.True(HostRun.WaitForEvent(server, channel.Id, "OrionRecognizedEvent"), folder.ReadLog());
            }
        }
    }
}
