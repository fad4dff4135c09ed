using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// A program's HTTP server (HttpListener on every address of the port). Each request is served on its own
    /// thread by the RequestHandler, with the services of ServicesProvider and the server's authorizator; while
    /// it is served its client stands in NetworkConnectedClients, where the program can find the processor that
    /// serves it and disconnect it.
    /// </summary>
    public class NetworkServer : IDisposable
    {
        /// <summary>The clients being served by the program's network servers.</summary>
        public static readonly ConcurrentDictionary<Guid, NetworkClient> NetworkConnectedClients = new ConcurrentDictionary<Guid, NetworkClient>();

        private readonly IAuthorizator _authorizator;
        private HttpListener _listener;
        private Thread _acceptThread;

        public NetworkServer(int port, string name, IAuthorizator authorizator)
        {
            Port = port;
            Name = name;
            _authorizator = authorizator;
        }

        public int Port { get; private set; }

        public string Name { get; private set; }

        public RequestProcessorBasedHandler RequestHandler { get; set; }

        public ServicesProvider ServicesProvider { get; set; }

        /// <summary>Starts listening; false (and a log line) when the port cannot be taken.</summary>
        public bool Start()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + Port + "/");
            try
            {
                listener.Start();
            }
            catch (Exception e)
            {
                Logger.LogException(e, Name + ": cannot listen on port " + Port);
                return false;
            }
            _listener = listener;
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = Name };
            _acceptThread.Start();
            return true;
        }

        public void Dispose()
        {
            var listener = Interlocked.Exchange(ref _listener, null);
            if (listener != null)
            {
                try
                {
                    listener.Stop();
                    listener.Close();
                }
                catch (Exception e)
                {
                    Logger.LogException(e, Name + ": stop");
                }
            }
            foreach (var client in NetworkConnectedClients.Values.Where(c => c.Server == this).ToList())
                client.DisconnectAndDispose();
        }

        private void AcceptLoop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e)
                {
                    if (_listener != null)
                        Logger.LogException(e, Name + ": accept");
                    return;
                }
                new Thread(() => Serve(context)) { IsBackground = true, Name = Name + " request" }.Start();
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var client = new NetworkClient(this, context);
            NetworkConnectedClients[client.Id] = client;
            try
            {
                RequestHandler.ProcessRequest(client, Resolve);
            }
            catch (Exception e)
            {
                Logger.LogException(e, Name + ": " + context.Request.RawUrl);
            }
            finally
            {
                NetworkClient removed;
                NetworkConnectedClients.TryRemove(client.Id, out removed);
            }
        }

        private object Resolve(Type serviceType)
        {
            if (serviceType == typeof(IAuthorizator) && _authorizator != null)
                return _authorizator;
            return ServicesProvider == null ? null : ServicesProvider.GetService(serviceType);
        }
    }

    /// <summary>A client being served by a NetworkServer: its HTTP context and the processor that serves it.</summary>
    public class NetworkClient
    {
        private readonly HttpListenerContext _context;
        private object _requestHandler;

        public NetworkClient(NetworkServer server, HttpListenerContext context)
        {
            Id = Guid.NewGuid();
            Server = server;
            _context = context;
        }

        public Guid Id { get; private set; }

        public NetworkServer Server { get; private set; }

        public HttpListenerContext GetHttpContext()
        {
            return _context;
        }

        /// <summary>The processor serving the client (null until a processor has taken the request).</summary>
        public object GetRequestHandler()
        {
            return _requestHandler;
        }

        public void SetRequestHandler(object requestHandler)
        {
            _requestHandler = requestHandler;
        }

        /// <summary>Stops the processor and cuts the connection.</summary>
        public void DisconnectAndDispose()
        {
            var processor = _requestHandler as RequestProcessorBase;
            if (processor != null)
                processor.Stop();
            try
            {
                _context.Response.Abort();
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Disconnecting " + _context.Request.RemoteEndPoint);
            }
            NetworkClient removed;
            NetworkServer.NetworkConnectedClients.TryRemove(Id, out removed);
        }

        /// <summary>The client whose request is this context.</summary>
        public static NetworkClient Find(HttpListenerContext context)
        {
            return NetworkServer.NetworkConnectedClients.Values.FirstOrDefault(c => c._context == context);
        }
    }

    /// <summary>
    /// Serves a NetworkServer's requests with the request processors that the program registered (raw HTTP
    /// routes and typed requests, see RequestProcessorDispatcher).
    /// </summary>
    public class RequestProcessorBasedHandler
    {
        private readonly IProductRequestProcessorsLocator _locator;
        private readonly object _sync = new object();
        private RequestProcessorDispatcher _dispatcher;

        public RequestProcessorBasedHandler(IProductRequestProcessorsLocator locator)
        {
            _locator = locator;
        }

        public void ProcessRequest(NetworkClient client, Func<Type, object> resolve)
        {
            lock (_sync)
            {
                if (_dispatcher == null)
                    _dispatcher = new RequestProcessorDispatcher(_locator, resolve);
            }
            _dispatcher.ProcessHttpRequest(client.GetHttpContext());
        }
    }

    /// <summary>The services of the running program, as its app host registered them, for its network servers.</summary>
    public class ServicesProvider
    {
        public static readonly ServicesProvider Instance = new ServicesProvider();

        public IServiceLocator ServiceLocator { get; set; }

        /// <summary>The service, or null when the program has none of that type.</summary>
        public object GetService(Type serviceType)
        {
            var locator = ServiceLocator;
            return locator == null ? null : locator.TryResolve(serviceType);
        }

        /// <summary>The address to which a server's typed requests (such as a new configuration) are posted.</summary>
        public static string GetServerConfigUpdateServiceUrl(string ip, int port)
        {
            return "http://" + ip + ":" + port + "/";
        }
    }
}
