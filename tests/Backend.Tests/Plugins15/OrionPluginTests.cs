using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frozen.ConfigStorage;
using OrionPlugin;
using Xunit;

namespace Backend.Tests.Plugins15
{
    /// <summary>
    /// The security-system event processor of 020 as the server joins it (plug-in initialised,
    /// processor created from its registration), polling the system's event log served by the
    /// database stand-in stubs/OrionDatabase.
    /// </summary>
    public class OrionPluginTests
    {
        private sealed class Files : IFileTransactionManager
        {
            public readonly Dictionary<string, byte[]> Saved = new Dictionary<string, byte[]>();
            public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite) { lock (Saved) Saved[fileToWrite] = bytesToWrite; return true; }
            public bool IsFileExists(string filePath) { lock (Saved) return Saved.ContainsKey(filePath); }
            public byte[] ReadWithTransaction(string fileToWrite) { lock (Saved) return Saved[fileToWrite]; }
        }

        private sealed class Factory : IPluginHostFactory
        {
            public readonly Files Files = new Files();
            public IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize, int maxBufferSize) { throw new NotSupportedException(); }
            public IFileTransactionManager CreateFileTransactionManager() { return Files; }
            public ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams) { throw new NotSupportedException(); }
            public IPluginConfigDataService CreatePluginConfigDataService() { throw new NotSupportedException(); }
        }

        internal sealed class Database : IDisposable
        {
            private readonly Process _process;
            public readonly string Table = Path.Combine(Path.GetTempPath(), "plogdata-" + Guid.NewGuid() + ".tsv");
            public readonly int Port;

            public Database()
            {
                File.WriteAllText(Table, "Event\tRemark\tTimeVal\tGUID\tZoneIndex\tIDComp\tPar1\tPar2\tPar3\tPar4\tDoorIndex\tRazdIndex\tHozOrgan\tHozGuest\tMode\tReaderIndex\n");
                _process = StandIn.Start("OrionDatabase", "\"" + Table + "\" 0");
                Port = int.Parse(_process.StandardOutput.ReadLine().Split(' ')[1]);
            }

            public void Add(int id, DateTime time, Guid guid, string zone)
            {
                File.AppendAllText(Table, string.Format(CultureInfo.InvariantCulture,
                    "{0}\tremark\t{1:yyyy-MM-dd HH:mm:ss}\t{2}\t{3}\t\t1\t2\t3\t4\t5\t6\t7\t8\t9\t10\n", id, time, guid, zone));
            }

            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit(3000);
                File.Delete(Table);
            }
        }

        private static EventProcessor Start(Database database, Factory factory, List<RawEvent> events)
        {
            var host = new TestPluginHost { Factory = factory };
            new OrionPluginDefinition().Initialize(host);
            Assert.Equal(new[] { typeof(OrionRecognizedEvent) }, host.Of("ExternalEvent"));
            var processor = (EventProcessor)Activator.CreateInstance(host.Of("EventProcessor").Single());
            processor.GenerateEvent = (e, alarm) => { lock (events) events.Add(e); };
            processor.Initialize(new PluginSettings
            {
                channelSpecificSettings = new OrionSettings { Server = "127.0.0.1," + database.Port, DataBase = "Orion", User = "sa", Password = "secret" }
            });
            return processor;
        }

        [Fact]
        public void NewRowsOfTheLastFiveMinutesBecomeEventsOnceEvenAfterARestart()
        {
            var factory = new Factory();
            var events = new List<RawEvent>();
            using (var database = new Database())
            {
                var now = DateTime.Now;
                database.Add(28, now.AddMinutes(-1), Guid.NewGuid(), "3");
                database.Add(2, now.AddSeconds(-30), Guid.NewGuid(), "");
                database.Add(1, now.AddMinutes(-10), Guid.NewGuid(), "1");

                var processor = Start(database, factory, events);
                // The pass saves the rows sent after it has raised them all.
                Waiting.For(() => { lock (events) lock (factory.Files.Saved) return events.Count >= 2 && factory.Files.Saved.Count > 0; });
                processor.Dispose();

                var first = (OrionRecognizedEvent)events[0];
                Assert.Equal(28, first.ID);
                Assert.Equal(3, first.Zone);
                Assert.Equal(-1, first.IDComp);
                Assert.Equal(10, first.ReaderIndex);
                Assert.Equal("remark", first.Comment);
                Assert.Equal(-1, ((OrionRecognizedEvent)events[1]).Zone);
                // The rows sent are kept: a count and 24 bytes a row.
                Assert.Equal(4 + 2 * 24, factory.Files.Saved.Values.Single().Length);

                // Started again, the processor skips what it sent and raises the new row only.
                events.Clear();
                database.Add(17, DateTime.Now, Guid.NewGuid(), "4");
                processor = Start(database, factory, events);
                Waiting.For(() => { lock (events) return events.Count >= 1; });
                Thread.Sleep(500);
                processor.Dispose();
                Assert.Equal(17, ((OrionRecognizedEvent)events.Single()).ID);
            }
        }
    }
}
