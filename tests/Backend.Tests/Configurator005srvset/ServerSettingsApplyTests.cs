using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Common;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005srvset
{
    /// <summary>
    /// The server settings editor's requests. Its first, the server machine's drives that the archive may use (without
    /// them the editor keeps no archive drives to apply), refused to a login that may not configure. Its apply: it sends the settings that it read and edited back to the server
    /// (ApplyServerSettingsRequest in the client's form, through SrvRequestManager.ExecCommand as its ExecSrvCmd does),
    /// which runs with them; settings of another revision than the server's are refused.
    /// </summary>
    [Collection("ServerContext009")]
    public class ServerSettingsApplyTests
    {
        [Fact]
        public void Apply_TheServerRunsWithTheEditedSettings_AndRefusesThoseOfAnotherRevision()
        {
            using (var server = new TestServer())
            {
                var running = new ServerSettings { VersionId = Guid.NewGuid() };
                ServerContext.ServerSettings = running;
                try
                {
                    var auth = TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword);
                    var edited = DeepCopyHelper.DeepCopy(running);
                    edited.MulticastAllowed = true;

                    Assert.Null(SrvRequestManager.ExecCommand(new ApplyServerSettingsRequest(server.Url, edited, auth)));
                    Assert.True(ServerContext.ServerSettings.MulticastAllowed);

                    var other = DeepCopyHelper.DeepCopy(running);
                    other.VersionId = Guid.NewGuid();
                    Assert.IsType<ServerRequestErrorException>(SrvRequestManager.ExecCommand(new ApplyServerSettingsRequest(server.Url, other, auth)));
                    Assert.True(ServerContext.ServerSettings.MulticastAllowed);
                }
                finally
                {
                    ServerContext.ServerSettings = null;
                }
            }
        }

        [Fact]
        public void Drives_AreTheMachinesReadyFixedAndNetworkDrivesInMegabytes_AndAreRefusedToAWrongLogin()
        {
            using (var server = new TestServer())
            {
                var drives = (List<ArchiveDriveInfo>)SrvRequestManager.ReceiveObject(new DrivesInfoRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword)));
                var machine = DriveInfo.GetDrives().Where(d => (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network) && d.IsReady).ToList();
                Assert.Equal(machine.Select(d => d.Name), drives.Select(d => d.Name));
                foreach (var drive in drives)
                {
                    Assert.Equal((int)(machine.Single(d => d.Name == drive.Name).TotalSize / (1024 * 1024)), drive.TotalSize);
                    Assert.True(drive.FreeSpace <= drive.TotalSize);
                }

                Assert.ThrowsAny<GardalorException>(() => SrvRequestManager.ReceiveObject(new DrivesInfoRequest(server.Url, TestServer.Credentials("operator", "wrong"))));
            }
        }
    }
}
