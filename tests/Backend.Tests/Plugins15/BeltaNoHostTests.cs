using System;
using System.Collections.Generic;
using Backend.Tests.Analysts14;
using Backend.Tests.MainServer041;
using Gardalor.Util;
using MiteNo;
using SyteLin.BeltaNo.DAL.Entities.Entity.Log;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>The access-control plug-in (061) loaded by the main server's plug-in host, its event processor attached to a channel and following the service's stand-in.</summary>
    public class BeltaNoHostTests
    {
        [Fact]
        public void The_processor_on_a_channel_turns_a_new_log_entry_into_an_event_in_the_archive_of_events()
        {
            var processorId = typeof(BeltaNoEvent).Assembly.GetType("MiteNo.BeltaNoEventProcessor").GUID;
            using (var service = new BeltaNoTests.Service())
            using (var folder = new ServerFolder())
            {
                folder.AddPlugin("061_CalraTec.dll");
                var channel = folder.AddChannel(string.Empty);
                channel.AttachedEventProcessors.Add(processorId);
                channel.EventProcessorsSettings[processorId] = SerializationHelper.Serialize(new BeltaNoChannelSettings
                {
                    MsgTypeFilterSettings = new MsgTypeFilterSettings { AllowAllEvents = false, AllowedLogMsgTypes = new List<int> { (int)LogMsgType.Alarm } }
                });
                folder.Config.PluginSettings[processorId] = SerializationHelper.Serialize(
                    new BeltaNoGeneralSettings { ServerPath = "127.0.0.1:" + service.Port, UserName = "Admin", Password = "secret" });
                using (var server = new LicensedServer(folder))
                {
                    Waiting.For(() => service.Answered("GetLastEvent"));
                    service.Add(1, "Alarm", "ControllerTamperAlarm", "Door 1", "tamper");
                    Assert.True(HostRun.WaitForEvent(server, channel.Id, "BeltaNoEvent"));
                }
            }
        }
    }
}
