using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Gardalor.Frozen.ConfigStorage;
using Gardalor.RealTimeFrameProviding;
using Newtonsoft.Json;

namespace Gardalor.GUI
{
    /// <summary>
    /// Starts the client's plug-in host (PluginManager.Instance): its log managers, JSON converter, host factory and
    /// application info, then the plug-ins of the Plugins folder beside the program.
    /// </summary>
    public static class ClientPluginHost
    {
        public static void Start(string appName, string brandName, Func<Guid, byte[]> getPlan)
        {
            var manager = PluginManager.Instance;
            manager.LogManager = new ClientLogManager("Plugins");
            manager.CamerasLogManager = new ClientLogManager("Cameras");
            manager.JsonConverter = new JsonNetConverter();
            manager.HostFactory = new ClientPluginHostFactory(getPlan);
            manager.AppInfo = new ClientPluginAppInfo(appName, brandName);
            manager.LoadPlugins(PluginManager.DefaultPluginsDirectory);
        }
    }

    /// <summary>The plug-ins' log manager over the client's logs (one logger a name; the default one for the manager's own lines).</summary>
    public class ClientLogManager : IMcLogMgr
    {
        private readonly IMcLogger _logger;

        public ClientLogManager(string name)
        {
            _logger = Logger.CreateLogger(name);
        }

        public void LogInfo(string info) { _logger.LogInfo(info); }

        public void LogException(Exception e, string info) { _logger.LogException(e, info); }

        public void LogError(string info) { _logger.LogError(info); }

        public void LogDebug(string info) { _logger.LogInfo(info); }

        public void LogDebugException(string info) { _logger.LogError(info); }

        public void LogDebugException(Exception e, string info) { _logger.LogException(e, info); }

        public void CreateLogger(string name, string pattern) { Logger.ConfigureLogger(name, pattern); }

        public void CreateLogger(string name) { Logger.CreateLogger(name); }

        public IMcLogger GetLogger(string name) { return Logger.CreateLogger(name); }
    }

    public class JsonNetConverter : IJsonConverter
    {
        public T DeserializeObj<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }

        public string SerializeObj(object obj) { return JsonConvert.SerializeObject(obj); }
    }

    /// <summary>The client program as the plug-ins see it: its name, brand and folders.</summary>
    public class ClientPluginAppInfo : IPluginAppInfo
    {
        public ClientPluginAppInfo(string appName, string brandName)
        {
            AppName = appName;
            BrandName = brandName;
        }

        public string BrandName { get; private set; }

        public string AppName { get; private set; }

        public string AppPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public string CommonApplicationConfigPath
        {
            get { return new ClientConfigRootPathProvider().ConfigPaths; }
        }

        public string ClientPlansImagesPath
        {
            get { return Path.Combine(CommonApplicationConfigPath, "Plans"); }
        }
    }

    /// <summary>What the client hands the plug-ins to work with: memory pools, files written whole, network clients, plan images.</summary>
    public class ClientPluginHostFactory : IPluginHostFactory
    {
        private readonly Func<Guid, byte[]> _getPlan;

        public ClientPluginHostFactory(Func<Guid, byte[]> getPlan)
        {
            _getPlan = getPlan;
        }

        public IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
        {
            return new BytesMemoryManager(maxBufferPoolSize, maxBufferSize);
        }

        public IFileTransactionManager CreateFileTransactionManager()
        {
            return new FileTransactionManager();
        }

        public ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams)
        {
            return new TcpClientFactory();
        }

        public IPluginConfigDataService CreatePluginConfigDataService()
        {
            return new PluginConfigDataService(_getPlan);
        }

        private class PluginConfigDataService : IPluginConfigDataService
        {
            private readonly Func<Guid, byte[]> _getPlan;

            public PluginConfigDataService(Func<Guid, byte[]> getPlan)
            {
                _getPlan = getPlan;
            }

            public byte[] GetPlan(Guid planId)
            {
                return _getPlan == null ? null : _getPlan(planId);
            }
        }
    }

    /// <summary>A file is written to a temporary file beside it and then put in its place, so a reader never sees half of it.</summary>
    public class FileTransactionManager : IFileTransactionManager
    {
        public bool WriteWithTransaction(string fileToWrite, byte[] bytesToWrite)
        {
            try
            {
                var temporary = fileToWrite + ".tmp";
                File.WriteAllBytes(temporary, bytesToWrite);
                if (File.Exists(fileToWrite))
                    File.Delete(fileToWrite);
                File.Move(temporary, fileToWrite);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "The file " + fileToWrite + " could not be written");
                return false;
            }
        }

        public bool IsFileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public byte[] ReadWithTransaction(string fileToWrite)
        {
            return File.Exists(fileToWrite) ? File.ReadAllBytes(fileToWrite) : null;
        }
    }

    /// <summary>TCP clients and web requests of the framework for the plug-ins.</summary>
    public class TcpClientFactory : ITcpClientFactory
    {
        public ITcpClient CreateTcpClient()
        {
            return new TcpClientWrapper(new TcpClient());
        }

        public ITcpClient CreateTcpClient(ConnectionParameters conParams)
        {
            return CreateTcpClient();
        }

        public ITcpClient CreateTcpClient(bool isNarrow, bool ipv6Enabled)
        {
            return new TcpClientWrapper(ipv6Enabled ? new TcpClient(AddressFamily.InterNetworkV6) : new TcpClient());
        }

        public IWebRequest CreateWebRequest(string queryPath)
        {
            return new WebRequestWrapper((HttpWebRequest)WebRequest.Create(queryPath));
        }

        private class TcpClientWrapper : ITcpClient
        {
            private readonly TcpClient _client;

            public TcpClientWrapper(TcpClient client) { _client = client; }

            public int Available { get { return _client.Available; } }
            public Socket Client { get { return _client.Client; } set { _client.Client = value; } }
            public bool Connected { get { return _client.Connected; } }
            public bool ExclusiveAddressUse { get { return _client.ExclusiveAddressUse; } }
            public LingerOption LingerState { get { return _client.LingerState; } }
            public bool NoDelay { get { return _client.NoDelay; } set { _client.NoDelay = value; } }
            public int ReceiveBufferSize { get { return _client.ReceiveBufferSize; } set { _client.ReceiveBufferSize = value; } }
            public int ReceiveTimeout { get { return _client.ReceiveTimeout; } set { _client.ReceiveTimeout = value; } }
            public int SendBufferSize { get { return _client.SendBufferSize; } set { _client.SendBufferSize = value; } }
            public int SendTimeout { get { return _client.SendTimeout; } set { _client.SendTimeout = value; } }
            public void Close() { _client.Close(); }
            public void Connect(string hostname, int port) { _client.Connect(hostname, port); }
            public NetworkStream GetStream() { return _client.GetStream(); }
            public void Dispose() { ((IDisposable)_client).Dispose(); }
        }

        private class WebRequestWrapper : IWebRequest
        {
            private readonly HttpWebRequest _request;

            public WebRequestWrapper(HttpWebRequest request) { _request = request; }

            public string Method { get { return _request.Method; } set { _request.Method = value; } }
            public string ContentType { get { return _request.ContentType; } set { _request.ContentType = value; } }
            public long ContentLength { get { return _request.ContentLength; } set { _request.ContentLength = value; } }
            public bool KeepAlive { get { return _request.KeepAlive; } set { _request.KeepAlive = value; } }
            public bool AllowAutoRedirect { get { return _request.AllowAutoRedirect; } set { _request.AllowAutoRedirect = value; } }
            public string Accept { get { return _request.Accept; } set { _request.Accept = value; } }
            public string UserAgent { get { return _request.UserAgent; } set { _request.UserAgent = value; } }
            public bool PreAuthenticate { get { return _request.PreAuthenticate; } set { _request.PreAuthenticate = value; } }
            public ICredentials Credentials { get { return _request.Credentials; } set { _request.Credentials = value; } }
            public IWebResponse GetResponse() { return new WebResponseWrapper((HttpWebResponse)_request.GetResponse()); }
            public Stream GetRequestStream() { return _request.GetRequestStream(); }
            public void Abort() { _request.Abort(); }
            public void Close() { }
        }

        private class WebResponseWrapper : IWebResponse
        {
            private readonly HttpWebResponse _response;

            public WebResponseWrapper(HttpWebResponse response) { _response = response; }

            public Stream GetResponseStream() { return _response.GetResponseStream(); }

            public HttpStatusCode StatusCode { get { return _response.StatusCode; } }

            public string GetBody()
            {
                using (var reader = new StreamReader(_response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
        }
    }
}
