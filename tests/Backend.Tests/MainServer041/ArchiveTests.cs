extern alias zenrario;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AutoVPRSPlugin;
using Backend.Tests.ArchiveDb017;
using FirebirdSql.Data.FirebirdClient;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.MainServer041
{
    /// <summary>The server's archive: the backups of its database file, and the search of its events by a report's query and page.</summary>
    [Collection("ServerContext009")]
    public class ArchiveTests
    {
        [Fact]
        public void The_archive_backs_up_its_database_file_keeps_its_id_and_removes_backups_of_other_databases()
        {
            var folder = FirebirdServer.NewFolder();
            try
            {
                var database = Path.Combine(folder, "Archive.fdb");
                FbConnection.CreateDatabase(FirebirdServer.ConnectionString(database));
                // The last backup is two days old, so the next one is due; another database's backup lies beside it.
                File.WriteAllBytes(database + ".BKP0", new byte[1]);
                File.SetLastWriteTimeUtc(database + ".BKP0", DateTime.UtcNow.AddDays(-2));
                File.SetCreationTimeUtc(database + ".BKP0", DateTime.UtcNow.AddDays(-2));
                var obsolete = Path.Combine(folder, "Old.fdb.BKP0");
                File.WriteAllBytes(obsolete, new byte[1]);
                var config = new ArchiveConfig { ArchiveId = Guid.NewGuid() };
                config.FirebirdConfig.Password = FirebirdServer.Password;
                config.FirebirdConfig.DatabaseStoragePath = database;
                var id = config.ArchiveId;
                var archive = new zenrario::ArchiveManager(config, false, new zenrario::ArchiveDriveContext(folder), new FrameDecodingService(), null);
                archive.Start();
                try
                {
                    // A backup is kept when its restore test ends well: the restored copy made, checked and gone.
                    bool Kept(string backup)
                    {
                        var restored = false;
                        return SpinWait.SpinUntil(() => File.Exists(backup), 90000)
                            && SpinWait.SpinUntil(() => (restored |= File.Exists(database + ".RST")) && !File.Exists(database + ".RST") || !File.Exists(backup), 60000)
                            && File.Exists(backup);
                    }
                    Assert.True(Kept(database + ".BKP1") && !File.Exists(obsolete));
                    Assert.Equal(id, archive.CurrentArchive.ArchiveId);
                    // A day on, the next backup: its restore test replaces the copy that the first one checked.
                    File.SetLastWriteTimeUtc(database + ".BKP1", DateTime.UtcNow.AddDays(-2));
                    File.SetCreationTimeUtc(database + ".BKP1", DateTime.UtcNow.AddDays(-2));
                    Assert.True(Kept(database + ".BKP2"));
                }
                finally
                {
                    archive.Stop();
                }
            }
            finally
            {
                FbConnection.ClearAllPools();
                try { Directory.Delete(folder, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void A_report_pages_through_the_server_s_events()
        {
            using (var folder = new ServerFolder())
            using (var server = new LicensedServer(folder))
            {
                var channel = Guid.NewGuid();
                server.Server.ArchiveEvent(channel, new ServerStartedEvent { EventTime = DateTime.UtcNow.AddMinutes(-2) });
                server.Server.ArchiveEvent(channel, new ServerStoppingEvent { EventTime = DateTime.UtcNow.AddMinutes(-1) });
                string[] Page(int offset)
                {
                    // As the clients ask (ServerArchiveEventsReader): one event a page, oldest first.
                    var options = new FindSpecialEventsOptions(new[] { channel }.ToSelectedItemsStrict(), Guid.Empty, SelectedItems<EventCategories>.CreateAll(),
                        null, null, true, offset, 1, null, ArchiveTypes.Main, null);
                    using (var client = new ServerRequestClient(new SpecialEventsRequest(server.ServerUrl, new AuthInfo("admin", MD5Helper.MD5HashWithCheckEmpty("admin")), options)) { TimeoutMs = 20000 })
                        return client.ReadAnswers().OfType<FindSpecialEventsResult>().SelectMany(r => r.Events).Select(e => e.RawEvent.GetType().Name).ToArray();
                }
                Assert.Equal(new[] { "ServerStartedEvent" }, Page(0));
                Assert.Equal(new[] { "ServerStoppingEvent" }, Page(1));
            }
        }

        [Fact]
        public void A_plate_report_for_one_car_group_finds_only_the_plates_of_that_group()
        {
            var channel = Guid.NewGuid();
            var archive = new zenrario::ServerEventArchive();
            foreach (var plate in new[] { "A111AA", "B222BB", "C333CC" })
                archive.Add(new CoreEvent(channel, new PlateRecognizedEvent(plate, string.Empty, DateTime.UtcNow, 0, 0, 1, 1, 0, 1, 0), EventCategories.Info, null));

            // As the report asks for the cars of a group: the plate text (field 1) equal to one of the group's plates.
            var query = new RawQueryOptions();
            query.AddComparison(new List<int> { 1, 1 }, new List<ArchiveDbDataComparisonTypes> { ArchiveDbDataComparisonTypes.Equal, ArchiveDbDataComparisonTypes.Equal },
                new List<object> { "A111AA", "C333CC" });
            var found = archive.FindSpecialEvents(new SpecialEventsSearchParams(new[] { channel }.ToSelectedItemsStrict(), typeof(PlateRecognizedEvent).GUID,
                SelectedItems<EventCategories>.CreateAll(), null, null, true, 0, 100, null, query));

            Assert.Equal(new[] { "A111AA", "C333CC" }, found.Events.Select(e => ((PlateRecognizedEvent)e.RawEvent).PlateText));
        }
    }
}
