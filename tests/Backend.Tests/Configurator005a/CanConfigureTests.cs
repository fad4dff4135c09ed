using System;
using Backend.Tests.ClientServer009;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// Before it installs a licence the configurator asks the server whether the login may configure the system
    /// (CheckCanConfigureCommand); the server without a licence answers it.
    /// </summary>
    public class CanConfigureTests
    {
        [Fact]
        public void CanConfigure_TheAdministratorMayAndAnOperatorOrAWrongPasswordIsRefusedAsALoginError()
        {
            using (var server = new TestServer())
            {
                Exception admin = RequestSender.SendRequest(new CheckCanConfigureCommand(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword)));
                Exception operatorLogin = RequestSender.SendRequest(new CheckCanConfigureCommand(server.Url, TestServer.Credentials("operator", "op")));
                Exception wrong = RequestSender.SendRequest(new CheckCanConfigureCommand(server.Url, TestServer.Credentials(TestServer.SuperUser, "wrong")));

                Assert.Null(admin);
                Assert.True(operatorLogin.IsOfType(typeof(ConfigStorageAuthException)));
                Assert.True(wrong.IsOfType(typeof(ServerNotAuthentificatedException)) || wrong.IsOfType(typeof(ConfigStorageAuthException)));
            }
        }
    }
}
