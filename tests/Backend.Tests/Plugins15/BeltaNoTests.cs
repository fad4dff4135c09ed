using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using MiteNo;
using SyteLin.BeltaNo.DAL.Entities.Entity.Log;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// The access-control event processor of 061 as the server joins it (plug-in initialised, processor created from
    /// its registration), following the event log of the service stand-in stubs/BeltaNoService.
    /// </summary>
    public class BeltaNoTests
    {
        internal sealed class Service : IDisposable
        {
            private readonly Process _process;
            private readonly List<string> _answered = new List<string>();
            public readonly string Log = Path.Combine(Path.GetTempPath(), "beltanolog-" + Guid.NewGuid() + ".tsv");
            public readonly int Port;

            public Service()
            {
                File.WriteAllText(Log, "# Id\tTime\tType\tSubtype\tDriver\tMessage\tDetails\tFirst\tSecond\tLast\tGroup\tGroupFull\tOperatorFull\tOperatorLogin\n");
                _process = StandIn.Start("BeltaNoService", "\"" + Log + "\" 0 Admin secret");
                Port = int.Parse(_process.StandardOutput.ReadLine().Split(' ')[1]);
                new System.Threading.Thread(() =>
                {
                    string line;
                    while ((line = _process.StandardOutput.ReadLine()) != null)
                        lock (_answered) _answered.Add(line);
                }) { IsBackground = true }.Start();
            }

            public bool Answered(string operation)
            {
                lock (_answered) return _answered.Contains(operation);
            }

            public void Add(long id, string type, string subType, string driver, string message)
            {
                File.AppendAllText(Log, string.Join("\t", id, DateTime.Now.ToString("s"), type, subType, driver, message, "details " + id,
                    "Ivan", "Petrovich", "Sidorov", "Guards", "Staff/Guards", "Chief Operator", "op1") + "\n");
            }

            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit(3000);
                File.Delete(Log);
            }
        }

        private static EventProcessor Start(TestPluginHost host, Service service, string password, BeltaNoChannelSettings channel, List<RawEvent> events)
        {
            new MiteNoDefenition().Initialize(host);
            var processor = (EventProcessor)Activator.CreateInstance(host.Of("EventProcessor").Single());
            processor.GenerateEvent = (e, alarm) => { lock (events) events.Add(e); };
            processor.Initialize(new PluginSettings
            {
                generalSettings = new BeltaNoGeneralSettings { ServerPath = "127.0.0.1:" + service.Port, UserName = "Admin", Password = password },
                channelSpecificSettings = channel
            });
            return processor;
        }

        [Fact]
        public void New_log_entries_that_pass_the_filter_become_events()
        {
            var host = new TestPluginHost();
            var events = new List<RawEvent>();
            // Alarms, and of the information entries those of driver method calls.
            var channel = new BeltaNoChannelSettings();
            channel.MsgTypeFilterSettings = new MsgTypeFilterSettings
            {
                AllowAllEvents = false,
                AllowedLogMsgTypes = new List<int> { (int)LogMsgType.Alarm },
                AllowedMsgSubTypes = new List<int> { (int)LogMsgSubType.DriverMethodCall }
            };
            using (var service = new Service())
            {
                service.Add(1, "Alarm", "ControllerTamperAlarm", "Door 1", "old");
                var processor = Start(host, service, "secret", channel, events);
                Assert.Equal(new[] { "MiteNo.BeltaNoEvent" }, host.Of("ExternalEvent").Select(t => t.FullName));
                Waiting.For(() => service.Answered("GetLastEvent"));

                service.Add(2, "Alarm", "ControllerTamperAlarm", "Door 1", "tamper");
                service.Add(3, "Information", "DeviceStateChanged", "Door 2", "state");
                service.Add(4, "Information", "DriverMethodCall", "Door 3", "call");
                Waiting.For(() => { lock (events) return events.Count >= 2; });
                System.Threading.Thread.Sleep(2500);
                processor.Dispose();

                var texts = events.Select(e => e.GetDescription(null).FullDescription).ToList();
                Assert.Equal(2, texts.Count);
                Assert.StartsWith(" Alarm Door 1, tamper details 2, ", texts[0]);
                Assert.Contains(" - Sidorov Ivan Petrovich, ", texts[0]);
                Assert.EndsWith(" - op1 (Chief Operator)", texts[0]);
                Assert.StartsWith(" Information Door 3, call", texts[1]);
            }
        }

        [Fact]
        public void A_refused_sign_in_is_logged_and_raises_nothing()
        {
            var host = new TestPluginHost();
            var events = new List<RawEvent>();
            using (var service = new Service())
            {
                service.Add(1, "Alarm", "ControllerTamperAlarm", "Door 1", "old");
                var processor = Start(host, service, "wrong", new BeltaNoChannelSettings(), events);
                Waiting.For(() => { lock (host.Logs.Lines) return host.Logs.Lines.Any(l => l.Contains("did not answer")); });
                processor.Dispose();
                Assert.Empty(events);
            }
        }

        [Fact]
        public void The_type_filter_tree_gives_back_whole_types_and_single_subtypes()
        {
            var types = new[]
            {
                new LogMessageTypeSlimInfo { Id = LogMsgType.Information, Name = "i" },
                new LogMessageTypeSlimInfo { Id = LogMsgType.Alarm, Name = "a" }
            };
            var subTypes = new[]
            {
                new LogMessageSubtypeSlimInfo { Id = LogMsgSubType.DeviceStateChanged, Type = LogMsgType.Information },
                new LogMessageSubtypeSlimInfo { Id = LogMsgSubType.DriverMethodCall, Type = LogMsgType.Information },
                new LogMessageSubtypeSlimInfo { Id = LogMsgSubType.ControllerTamperAlarm, Type = LogMsgType.Alarm }
            };
            var tree = new MsgTypesTreeBuilder();
            tree.BuildTree(types, subTypes, new MsgTypeFilterSettings
            {
                AllowAllEvents = false,
                AllowedLogMsgTypes = new List<int> { (int)LogMsgType.Alarm },
                AllowedMsgSubTypes = new List<int> { (int)LogMsgSubType.DriverMethodCall }
            });

            Assert.False(tree.AreAllTypesAllowed);
            Assert.Equal(new[] { (int)LogMsgType.Alarm }, tree.GetAllowedTypeIdentifiers());
            Assert.Equal(new[] { (int)LogMsgSubType.DriverMethodCall }, tree.GetAllowedSubTypeIdentifiers());

            // Checking the rest of a type allows it whole.
            tree.Nodes[0].Children[0].IsChecked = true;
            Assert.True(tree.AreAllTypesAllowed);
            Assert.Empty(tree.GetAllowedSubTypeIdentifiers());
        }
    }
}
