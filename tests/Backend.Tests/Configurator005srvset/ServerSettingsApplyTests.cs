using System;
using Backend.Tests.ClientServer009;
using Gardalor.ClientServer;
using Gardalor.Common;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005srvset
{
    /// <summary>
    /// The server settings editor's apply: it sends the settings that it read and edited back to the server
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
    }
}
