extern alias cs027;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigAcquiring.Retrival;
using Gardalor.ConfigProviding;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Newtonsoft.Json.Linq;

namespace Backend.Tests.ConfigStorage027
{
    /// <summary>
    /// A server as the main server joins the config storage: the app host with the storage's module (and the
    /// server's own configuration modules), its NetworkServer and 009's dispatcher; the configuration in the
    /// server's config file. One admin (admin/secret) and one operator (operator/secret), one server.
    /// </summary>
    public sealed class ConfigStorageServer : IDisposable
    {
        public static readonly Guid ServerId = new Guid("27270000-0000-0000-0000-000000000001");
        public static readonly Guid AdminGroupId = new Guid("27270000-0000-0000-0000-000000000002");
        public static readonly Guid OperatorGroupId = new Guid("27270000-0000-0000-0000-000000000003");

        /// <summary>A device type registered as the drivers register theirs: MJPEG main stream, no sound, no PTZ.</summary>
        public static readonly Guid CameraModelId = new Guid("27270000-0000-0000-0000-0000000000aa");

        private readonly ApplicationWorker _worker;
        private readonly LicParams _licenceBefore;

        public ConfigStorageServer()
        {
            _licenceBefore = ServerContext.LicenseParameters;
            ServerContext.LicenseParameters = new LicParams();   // the tests begin behind the server's licence check
            ServerContext.Initialize(ServerId, null);
            RegisterCameraModel();
            Port = FreePort();
            new ServerConfigStorage().SaveSingleServerConfig(new SingleServerConfig(InitialConfig(Port)));
            _worker = ApplicationWorker.Create<TestServerModule>(new ProductServerBuilder(new TestServerBuilder(Port), new Gardalor.Config.ConfigAcquiring.Retrival.ProductInfo("ConfigStorageTest")));
            _worker.Start();
        }

        public int Port { get; private set; }

        public IServiceLocator Services
        {
            get { return _worker.ServiceLocator; }
        }

        /// <summary>The configuration in the server's config file now.</summary>
        public static CommonConfig StoredConfig()
        {
            return new ServerConfigStorage().TryGetSingleServerConfig().Config;
        }

        public static void SetLicence(LicParams licence)
        {
            ServerContext.LicenseParameters = licence;
        }

        public Answer Send(string method, string path, string user, object body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + Port + path);
            request.Method = method;
            request.Timeout = 20000;
            if (user != null)
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":secret"));
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body as string ?? Newtonsoft.Json.JsonConvert.SerializeObject(body));
                request.ContentType = "application/json";
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return new Answer((int)response.StatusCode, reader.ReadToEnd());
        }

        public void Dispose()
        {
            _worker.Stop();
            ServerContext.LicenseParameters = _licenceBefore;
        }

        private static CommonConfig InitialConfig(int port)
        {
            var admins = new UserGroup { Id = AdminGroupId, Name = "Admins", CanConfigure = true, FullConfigAccess = true, CanPTZ = true };
            var operators = new UserGroup { Id = OperatorGroupId, Name = "Operators", CanPTZ = true };
            var config = new CommonConfig { Name = "Test system", RevId = Guid.NewGuid(), SuperUser = "root", SuperPass = MD5Helper.MD5HashWithCheckEmpty("root") };
            config.Servers.Add(new SecServer { Id = ServerId, Name = "Main", Ip = "127.0.0.1", Port = port });
            config.UserGroups.Add(admins);
            config.UserGroups.Add(operators);
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "admin", Password = MD5Helper.MD5HashWithCheckEmpty("secret"), Group = admins });
            config.Users.Add(new User { Id = Guid.NewGuid(), Name = "operator", Password = MD5Helper.MD5HashWithCheckEmpty("secret"), Group = operators });
            return config;
        }

        private static void RegisterCameraModel()
        {
            var registry = CameraServiceFactory.GetInstance();
            registry.DevTypes[CameraModelId] = new DevType_RegInfo
            {
                DeviceTypeGuid = CameraModelId, DevTypeBrandName = "TestBrand", DevTypeModelName = "TestCam",
                Capabilities = DevType_Capabilities.SupportsCameras
            };
            registry.RtfrReferences[CameraModelId] = new Dictionary<VideoStreamFormats, MediaStream_RegInfo>
            {
                { VideoStreamFormats.MJPEG, new MediaStream_RegInfo { DeviceTypeGuid = CameraModelId, StreamFormat = VideoStreamFormats.MJPEG,
                    Capabilities = new MediaStream_Capabilities { SupportedStreamTypes = Gardalor.IpDevices.ChannelStreamTypes.MainVideo } } }
            };
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The server's modules as far as the storage needs them: its config file, the readers over it, the storage.</summary>
        public class TestServerModule : ProductSubmodule
        {
            public override void RegisterSubModules(IModuleRegistrator moduleRegistrator, IEnvironment environment)
            {
                moduleRegistrator.AddModule<CommonConfigModule<StoredConfigReader>>();
                moduleRegistrator.AddModule<cs027::Gardalor.ConfigStorageModule>();
            }

            public override void RegisterServices(IServiceRegistrator serviceRegistrator, IEnvironment environment)
            {
                serviceRegistrator.RegisterType<ISingleServerConfigReader, ServerConfigStorage>();
                serviceRegistrator.RegisterType<IServerConfigWriter, ServerConfigStorage>();
                serviceRegistrator.RegisterType<IRtChannelsProvider, TestChannels>();
            }
        }

        /// <summary>The configuration that the server runs: its config file.</summary>
        public class StoredConfigReader : ICommonConfigReader
        {
            private readonly ISingleServerConfigReader _reader;

            public StoredConfigReader(ISingleServerConfigReader reader)
            {
                _reader = reader;
            }

            public CommonConfig GetCommonConfig()
            {
                var stored = _reader.TryGetSingleServerConfig();
                return stored == null ? null : stored.Config;
            }
        }

        private class TestServerBuilder : ServerBuilder
        {
            private readonly int _port;
            private NetworkServer _server;

            public TestServerBuilder(int port)
            {
                _port = port;
            }

            public void Construct(IServiceLocator serviceLocator)
            {
                _server = new NetworkServer(_port, "ConfigStorageTest", serviceLocator.Resolve<IAuthorizator>())
                {
                    RequestHandler = new RequestProcessorBasedHandler(serviceLocator.Resolve<IProductRequestProcessorsLocator>()),
                    ServicesProvider = ServicesProvider.Instance
                };
            }

            public void Run(IAppTerminator appTerminator)
            {
                if (!_server.Start())
                    throw new InvalidOperationException("Port " + _port + " is taken");
            }

            public void Release()
            {
                _server.Dispose();
            }
        }
    }

    public class Answer
    {
        public Answer(int status, string body)
        {
            Status = status;
            Body = body;
        }

        public int Status { get; private set; }

        public string Body { get; private set; }

        public JToken Json
        {
            get { return JToken.Parse(Body); }
        }
    }
}
