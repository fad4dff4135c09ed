extern alias zenrario;
using System;
using System.IO;
using System.Net;
using System.Threading;
using Backend.Tests.MainServer041;
using Gardalor;
using Gardalor.ClientServer;
using Xunit;
using S = zenrario::Gardalor.Server;

namespace Backend.Tests.StandaloneHost021
{
    /// <summary>
    /// The standalone host's server application: the main server (041's host, nested as AppBuilder in the program's
    /// builder) runs in the program's process, in an application domain whose base is a server folder, up to its licence
    /// check, which refuses: its port answers /status with the state Error.
    /// </summary>
    public class ServerApplicationTests
    {
        private sealed class NoModule : ProductSubmodule
        {
        }

        private sealed class NestingBuilder : S.IAppBuilder
        {
            private readonly S.AppBuilder _server = new S.AppBuilder();

            public void Construct(IServiceLocator serviceLocator) => _server.Construct(serviceLocator);

            public void Run(AppTerminator appTerminator) => _server.Run(appTerminator);

            public void Release() => _server.Release();
        }

        public sealed class Host : MarshalByRefObject
        {
            private S.GardalorServerApplication _app;

            public void Start()
            {
                _app = S.GardalorServerApplication.Create<NoModule>(new NestingBuilder(), new S.ApplicationControllerCommandLineParameters(new string[0], true));
                _app.Start();
            }

            public void Stop()
            {
                _app.Stop(0, "test");
            }
        }

        private static string Status(int port)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/status");
                request.Proxy = null;
                request.Timeout = 5000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException)
            {
                return null;
            }
        }

        [Fact]
        public void StandaloneApplicationRunsTheMainServerInProcessUpToItsLicenceCheck()
        {
            using (var folder = new ServerFolder())
            {
                folder.WriteConfig();
                File.Copy(typeof(Host).Assembly.Location, Path.Combine(folder.Path, Path.GetFileName(typeof(Host).Assembly.Location)), true);
                // As the licensed server's harness: the domain is not unloaded, since Mono's unload of a domain whose sockets
                // and threads are still winding down crashes the test host now and then.
                var domain = AppDomain.CreateDomain("standalone021", null, new AppDomainSetup { ApplicationBase = folder.Path + Path.DirectorySeparatorChar });
                var host = (Host)domain.CreateInstanceAndUnwrap(typeof(Host).Assembly.FullName, typeof(Host).FullName);
                host.Start();
                string status = null;
                var deadline = DateTime.UtcNow.AddSeconds(40);
                while (DateTime.UtcNow < deadline && (status == null || !status.Contains("CurrentState Error")))
                {
                    Thread.Sleep(300);
                    status = Status(folder.Port);
                }
                host.Stop();
                Assert.Contains("CurrentState Error", status);
            }
        }
    }
}
