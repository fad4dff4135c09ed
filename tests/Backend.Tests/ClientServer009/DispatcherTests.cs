using System;
using System.Net;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    [Collection("ServerContext009")]
    public class DispatcherTests
    {
        [Fact]
        public void TypedRequestIsAnsweredByItsProcessor()
        {
            using (var server = new TestServer())
            {
                ServerContext.ServerSettings = new ServerSettings { ServerPort = 8123 };

                var answers = server.Send(new ServerSettingsRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword)));

                var settings = Assert.IsType<ServerSettings>(Assert.Single(answers));
                Assert.Equal(8123, settings.ServerPort);
            }
        }

        [Fact]
        public void LicensedRequestIsRefusedWithoutLicence()
        {
            using (var server = new TestServer())
            {
                var answers = server.Send(new ServerIsAvailableRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword)));

                Assert.IsType<ServerLicenseException>(Assert.Single(answers));
            }
        }

        [Fact]
        public void WrongCredentialsAreRefusedAndRepeatedFailuresBanTheClient()
        {
            using (var server = new TestServer())
            {
                var wrong = new ServerSettingsRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, "guess"));
                for (int i = 0; i < AntifloodService.MaxFailures; i++)
                    Assert.IsType<ServerNotAuthentificatedException>(Assert.Single(server.Send(wrong)));

                var right = new ServerSettingsRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword));
                Assert.IsType<ServerAccessDeniedException>(Assert.Single(server.Send(right)));
            }
        }

        [Fact]
        public void ProcessorsThatNeedAnotherStateAreRefusedWhileTheServerIsBlocked()
        {
            using (var server = new TestServer())
            {
                server.States.State = ServerStates.Blocked;
                var request = new ServerSettingsRequest(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword));
                ServerContext.ServerSettings = new ServerSettings();

                // ServerSettings may run in any state; the keep-alive may not, and says so before its licence.
                Assert.IsType<ServerSettings>(Assert.Single(server.Send(request)));
                Assert.IsType<ServerRequestErrorException>(Assert.Single(server.Send(new ClientSessionKeepAliveRequest(server.Url, request.AuthInfo))));
                // A blocked server holds no licence for the processors that may run while it is blocked.
                Assert.IsType<ServerLicenseException>(Assert.Single(server.Send(new ServerIsAvailableRequest(server.Url, request.AuthInfo))));
            }
        }

        [Fact]
        public void UnknownRequestTypeAndUnreadableBodyAreRefused()
        {
            using (var server = new TestServer())
            {
                Assert.IsType<NotSupportedException>(Assert.Single(server.Send(new UnservedRequest(server.Url))));

                string body;
                Assert.Equal(HttpStatusCode.BadRequest, server.Get("/", out body, "POST"));
                Assert.Equal(HttpStatusCode.NotFound, server.Get("/nosuchroute/x", out body));
            }
        }

        [Fact]
        public void RawRoutesFollowTheirAttributes()
        {
            using (var server = new TestServer())
            {
                Assert.Equal("favicon.ico", server.Locator.FindRawProcessor("FAVICON.ICO").RegInfo.RequestName);
                Assert.Equal(typeof(ServerSettingsRequest), server.Locator.FindTypedProcessor(typeof(ServerSettingsRequest)).RequestType);
                Assert.True(server.Locator.FindTypedProcessor(typeof(ServerIsAvailableRequest)).RegInfo.CanExecuteWhenIncorrectState);

                string body;
                // The icon needs no login; its processor has nothing to serve.
                Assert.Equal(HttpStatusCode.NotFound, server.Get("/favicon.ico", out body));
            }
        }

        [Serializable]
        private sealed class UnservedRequest : ServerRequest
        {
            public UnservedRequest(string url) : base(url) { }
        }
    }
}
