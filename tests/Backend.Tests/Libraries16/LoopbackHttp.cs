using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests.Libraries16
{
    /// <summary>An HTTP server on this machine that answers each request with the given handler.</summary>
    internal sealed class LoopbackHttp : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public LoopbackHttp(Action<HttpListenerContext> handler)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://localhost:" + Port + "/");
            _listener.Start();
            _thread = new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    handler(context);
                    context.Response.Close();
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        public int Port { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
