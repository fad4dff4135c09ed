using System;
using System.Net;
using System.Threading;
using Backend.Tests.ClientServer009;
using Configurator.Common;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Xunit;

namespace Backend.Tests.Configurator005bind
{
    /// <summary>
    /// The servers tab's "bind system" (BindSystemWindow's merge, ConfiguratorStorageHelper.AttachSystemToCurrentSystem)
    /// against 009's processors: both servers are asked their storage and information before the login of the
    /// attached system is asked (the wait dialog hidden under the login window); a server that already stands in the
    /// current system is refused there.
    /// The server is reached by this machine's name (the merge refuses local addresses), on two ports.
    /// </summary>
    public class BindSystemTests
    {
        /// <summary>The wait dialog: whether it is hidden (it must be while the login window is up).</summary>
        private sealed class WaitDialog : IWaitDialog
        {
            public bool Hidden;
            public void Hide() { Hidden = true; }
            public void ReShow() { Hidden = false; }
            public void Show(bool topmost = false) { }
            public void ShowAndRun(int stepsCount, string message, bool canCancel = false, string details = "") { }
            public void PrepareForLongOperations(int stepsCount, string message) { }
            public void StartLongOperation(string message) { }
            public void Close() { }
        }

        /// <summary>The test server on every address of this machine, on its own port.</summary>
        private static HttpListener Expose(TestServer server, out string url)
        {
            int port = TestServer.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => server.Dispatcher.ProcessHttpRequest(context));
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
            url = "http://" + Dns.GetHostName() + ":" + port + "/";
            return listener;
        }

        [Fact]
        public void Bind_AServerAlreadyInTheSystemIsRefusedBeforeTheLogin_AnotherIsAskedItsLogin()
        {
            var previousLicence = ServerContext.LicenseParameters;
            ServerContext.LicenseParameters = new LicParams { SystemEdition = SystemEditions.Business, Language = "ru-RU" };
            using (var server = new TestServer())
            {
                server.Services[typeof(ISingleServerConfigReader)] = new TestSingleServerConfig(server);
                server.Services[typeof(IStatusProbe)] = new TestServerState();
                server.Services[typeof(IServerReserving)] = new TestServerState();
                server.Services[typeof(IpDevicePackInfo)] = new IpDevicePackInfo();
                string currentUrl, attachedUrl;
                using (Expose(server, out currentUrl))
                using (Expose(server, out attachedUrl))
                {
                    try
                    {
                        var current = new ConfigProviderRequestSender(currentUrl, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword), 10000);
                        var config = new CommonConfig();
                        var attachedServer = new SecServer { Id = ServerContext.GetServerId(), Name = "attached", Ip = Dns.GetHostName(), Port = 1 };
                        config.Servers.Add(attachedServer);
                        var waitDialog = new WaitDialog();
                        int loginsAsked = 0;
                        Func<AuthInfo> login = () =>
                        {
                            Assert.True(waitDialog.Hidden);
                            loginsAsked++;
                            throw new MeaninglessException();   // the login window cancelled
                        };

                        Assert.Throws<ConfigProviderCynobexExistException>(() =>
                            ConfiguratorStorageHelper.AttachSystemToCurrentSystem(attachedUrl, login, current, config, waitDialog));
                        Assert.Equal(0, loginsAsked);

                        attachedServer.Id = Guid.NewGuid();
                        Assert.Throws<MeaninglessException>(() =>
                            ConfiguratorStorageHelper.AttachSystemToCurrentSystem(attachedUrl, login, current, config, waitDialog));
                        Assert.Equal(1, loginsAsked);
                    }
                    finally
                    {
                        ServerContext.LicenseParameters = previousLicence;
                    }
                }
            }
        }
    }
}
