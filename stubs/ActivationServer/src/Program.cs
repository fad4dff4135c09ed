// Stand-in for the licence activation server (an outside HTTPS service with an XML REST API: /api/ping,
// /api/ActivateSoftKey, /api/GetKeyHistory, /api/GetLic). It always refuses: every request gets a ServerResponse
// with a non-zero ErrorCode, so no licence is ever activated or handed out. Point the configurator at it with
// ACTIVATION_SERVICE_URL=http://127.0.0.1:<port>.
//     mono ActivationServerStandIn.exe [port]      (default 8750; stops on Enter)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ActivationServerStandIn
{
    public sealed class RefusingActivationServer : IDisposable
    {
        /// <summary>The error code of every answer.</summary>
        public const int RefusedErrorCode = 1;

        private readonly HttpListener _listener = new HttpListener();
        private readonly Thread _thread;

        public RefusingActivationServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "Activation server stand-in" };
            _thread.Start();
        }

        public string Url { get; private set; }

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
                using (var reader = new StreamReader(context.Request.InputStream))
                    reader.ReadToEnd();
                var command = context.Request.Url.AbsolutePath.Replace("/api/", string.Empty);
                var body = Encoding.UTF8.GetBytes(
                    "<ServerResponse><CommandId>" + Guid.NewGuid() + "</CommandId><CommandName>" + SecurityElementEscape(command)
                    + "</CommandName><ErrorCode>" + RefusedErrorCode + "</ErrorCode><Message>Refused: this is a stand-in of the activation server</Message>"
                    + "<Timestamp>" + DateTime.Now.ToString("s") + "</Timestamp><UtcTimestamp>" + DateTime.UtcNow.ToString("s") + "</UtcTimestamp></ServerResponse>");
                context.Response.ContentType = "application/xml";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string SecurityElementEscape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8750;
            using (var server = new RefusingActivationServer(port))
            {
                Console.WriteLine("Activation server stand-in (refuses everything) on " + server.Url);
                Console.ReadLine();
            }
        }
    }
}
