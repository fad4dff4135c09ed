using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Xunit;
using Answer = Gardalor.ClientServer.CheckLogicDriveRequest.CheckLogicDriveAnswer;
using Result = Gardalor.ClientServer.CheckLogicDriveRequest.CheckLogicDriveAnswerResult;
using Kind = Gardalor.ClientServer.CheckLogicDriveRequest.CheckLogicDriveRequestType;

namespace Backend.Tests.ClientServer009
{
    [Collection("ServerContext009")]
    public class LogicDriveTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "drives009-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>The request as a client of the server's own version sends it.</summary>
        private static CheckLogicDriveRequest Request(TestServer server, ArchiveDriveSettings drive, Kind kind, string user, string password)
        {
            return new CheckLogicDriveRequest(server.Url, TestServer.Credentials(user, password), drive, kind)
            {
                ClientVersion = ApplicationInfo.GetVersionInfo().GetFullVersion()
            };
        }

        private static Answer Check(TestServer server, ArchiveDriveSettings drive, Kind kind)
        {
            var answers = server.Send(Request(server, drive, kind, TestServer.SuperUser, TestServer.SuperPassword));
            return Assert.IsType<Answer>(answers.Last());
        }

        [Fact]
        public void NewDriveGetsALogicDriveFileAndIsNotAddedTwice()
        {
            using (var server = new TestServer())
            {
                ServerContext.ServerSettings = new ServerSettings();
                var drive = new ArchiveDriveSettings { DriveName = _root, Path = "Archive" };

                var added = Check(server, drive, Kind.Add);

                Assert.Equal(Result.DriveAdded, added.checkLogicDriveAnswerResult);
                var file = ArchiveLogicDriveConfig.Deserialize(Path.Combine(_root, "Archive", "ArchiveLogicDrive.xml"), null);
                Assert.Equal(added.newDriveId, file.ArchiveLogicDriveId);
                Assert.Equal(Path.Combine(_root, "Archive"), file.ArchiveBaseDirectory);

                // The server's settings now hold the drive (under another name): its file says it is added already.
                ServerContext.ServerSettings.archiveDrivesList.Add(new ArchiveDriveSettings { DriveName = "elsewhere", DriveId = added.newDriveId });
                Assert.Equal(Result.DriveAdditionNotRequired, Check(server, drive, Kind.Add).checkLogicDriveAnswerResult);
            }
        }

        [Fact]
        public void CheckThatFailsOnTheServerStillEnds()
        {
            using (var server = new TestServer())
            {
                ServerContext.ServerSettings = new ServerSettings();
                // A file stands where the drive's folder is to be made.
                Directory.CreateDirectory(_root);
                File.WriteAllText(Path.Combine(_root, "Archive"), "");
                var drive = new ArchiveDriveSettings { DriveName = _root, Path = "Archive" };

                var check = Task.Run(() => server.Send(Request(server, drive, Kind.Add, TestServer.SuperUser, TestServer.SuperPassword)));

                Assert.True(check.Wait(30000));
            }
        }

        [Fact]
        public void DuplicateForeignAndUnauthorizedChecksAreRefused()
        {
            using (var server = new TestServer())
            {
                ServerContext.ServerSettings = new ServerSettings();
                ServerContext.ServerSettings.archiveDrivesList.Add(new ArchiveDriveSettings { DriveName = _root, Path = "Old" });
                Assert.Equal(Result.DriveDuplicate, Check(server, new ArchiveDriveSettings { DriveName = _root, Path = "Archive" }, Kind.Add).checkLogicDriveAnswerResult);

                // A folder that another archive wrote its logic drive into.
                string foreign = Path.Combine(_root, "Foreign");
                Directory.CreateDirectory(foreign);
                new ArchiveLogicDriveConfig(Path.Combine(foreign, "ArchiveLogicDrive.xml")) { ArchiveId = Guid.NewGuid(), ArchiveLogicDriveId = Guid.NewGuid() }.Serialize();
                var foreignDrive = new ArchiveDriveSettings { DriveName = foreign, Path = "" };
                Assert.Equal(Result.DriveCannotBeConnectedToArchive, Check(server, foreignDrive, Kind.Add).checkLogicDriveAnswerResult);

                var answers = server.Send(Request(server, foreignDrive, Kind.Delete, "operator", "op"));
                Assert.IsType<ServerRequestErrorException>(Assert.Single(answers));
                Assert.True(File.Exists(Path.Combine(foreign, "ArchiveLogicDrive.xml")));
            }
        }
    }
}
