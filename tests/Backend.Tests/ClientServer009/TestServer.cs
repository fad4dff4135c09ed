using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;

namespace Backend.Tests.ClientServer009
{
    /// <summary>
    /// A server as the network server joins the dispatcher: an HttpListener on this machine whose requests go to
    /// RequestProcessorDispatcher, with 009's processors found by their attributes and the services in Services.
    /// Its configuration has the super user admin/secret and the user operator/op of group Operators.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        public const string SuperUser = "admin";
        public const string SuperPassword = "secret";

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public TestServer()
        {
            Config = new CommonConfig { Name = "Test system", SuperUser = SuperUser, SuperPass = MD5Helper.MD5Hash(SuperPassword) };
            var operators = new UserGroup { Id = Guid.NewGuid(), Name = "Operators" };
            Config.UserGroups.Add(operators);
            Config.Users.Add(new User { Id = Guid.NewGuid(), Name = "operator", Password = MD5Helper.MD5Hash("op"), Group = operators });
            var authorizator = new Authorizator(new ConfigReader(this));
            Services[typeof(IAuthorizator)] = authorizator;
            Services[typeof(IGeneralConfigParamsReader)] = authorizator;
            Services[typeof(IChannelsConfigReader)] = authorizator;
            Services[typeof(IServerStatesManager)] = States;
            Services[typeof(PlatformServicesProvider)] = new PlatformServicesProvider();

            var locator = new RequestProcessorsLocator();
            locator.AddRequestProcessorsFromAssembly(typeof(RequestProcessorBase).Assembly);
            Locator = locator;
            Dispatcher = new RequestProcessorDispatcher(locator, t => { object s; return Services.TryGetValue(t, out s) ? s : null; });

            Port = FreePort();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

        /// <summary>The state that the server's licence check leaves: the licence stand-in refuses, so NoLicense.</summary>
        public readonly FixedStates States = new FixedStates(ServerStates.NoLicense);

        public CommonConfig Config { get; set; }

        public RequestProcessorsLocator Locator { get; private set; }

        public RequestProcessorDispatcher Dispatcher { get; private set; }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public static AuthInfo Credentials(string user, string password)
        {
            return AuthInfo.CreateFromStrings(user, MD5Helper.MD5Hash(password));
        }

        /// <summary>Sends a typed request as a client does and returns the answer objects, frame by frame.</summary>
        public List<object> Send(ServerRequest request)
        {
            var web = (HttpWebRequest)WebRequest.Create(Url);
            web.Method = "POST";
            var body = SerializationHelper.Serialize(request);
            web.ContentLength = body.Length;
            using (var stream = web.GetRequestStream())
                stream.Write(body, 0, body.Length);
            var answers = new List<object>();
            using (var response = (HttpWebResponse)web.GetResponse())
            using (var stream = response.GetResponseStream())
            {
                byte[] header;
                while ((header = ReadExactly(stream, FrameHeaderBuilder.HeaderSize)) != null)
                {
                    var bytes = ReadExactly(stream, FrameHeaderBuilder.ReadLength(header, 0));
                    answers.Add(SerializationHelper.Deserialize(bytes));
                }
            }
            return answers;
        }

        /// <summary>Sends an HTTP request and returns its status and body.</summary>
        public HttpStatusCode Get(string pathAndQuery, out string body, string method = "GET", string authorization = null)
        {
            var web = (HttpWebRequest)WebRequest.Create(Url + pathAndQuery.TrimStart('/'));
            web.Method = method;
            if (authorization != null)
                web.Headers[HttpRequestHeader.Authorization] = authorization;
            if (method == "POST")
            {
                web.ContentLength = 3;
                using (var stream = web.GetRequestStream())
                    stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)web.GetResponse();
            }
            catch (WebException e)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                body = reader.ReadToEnd();
                return response.StatusCode;
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Dispatcher.ProcessHttpRequest(context));
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    if (read == 0)
                        return null;
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return buffer;
        }

        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private sealed class ConfigReader : ICommonConfigReader
        {
            private readonly TestServer _server;

            public ConfigReader(TestServer server)
            {
                _server = server;
            }

            public CommonConfig GetCommonConfig()
            {
                return _server.Config;
            }
        }
    }

    /// <summary>The server's state as the host's state manager reports it.</summary>
    internal sealed class FixedStates : IServerStatesManager
    {
        public FixedStates(ServerStates state)
        {
            State = state;
        }

        public ServerStates State { get; set; }

        public ServerStates GetState()
        {
            return State;
        }

        public void Unblock()
        {
            if (State == ServerStates.Blocked)
                State = ServerStates.Started;
        }
    }
}
