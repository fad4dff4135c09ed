using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Backend.Tests.BrowserClient036
{
    /// <summary>One request as the loopback server read it.</summary>
    internal class SeenRequest
    {
        public string Method;
        public string PathAndQuery;
        public string Body;
    }

    /// <summary>
    /// Plays the server's side on a loopback port: reads each request, records it and hands the
    /// connection to the answer callback, which writes the bytes the server would send. The
    /// connection closes when the callback returns.
    /// </summary>
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Action<SeenRequest, Stream> _answer;
        public readonly BlockingCollection<SeenRequest> Requests = new BlockingCollection<SeenRequest>();

        public LoopbackServer(Action<SeenRequest, Stream> answer)
        {
            _answer = answer;
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public SeenRequest NextRequest()
        {
            SeenRequest request;
            if (!Requests.TryTake(out request, 10000))
                throw new TimeoutException("No request came in");
            return request;
        }

        public static void WriteText(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        /// <summary>A whole answer with a body of known length.</summary>
        public static void WriteResponse(Stream stream, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            WriteText(stream, "HTTP/1.1 200 OK\r\nContent-Type: " + contentType + "\r\nContent-Length: " + bytes.Length +
                              "\r\nConnection: close\r\n\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        var b = stream.ReadByte();
                        if (b < 0)
                            return;
                        head.Append((char)b);
                    }
                    var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                    var first = lines[0].Split(' ');
                    var length = 0;
                    foreach (var line in lines)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                        if (line.StartsWith("Expect: 100-continue", StringComparison.OrdinalIgnoreCase))
                            WriteText(stream, "HTTP/1.1 100 Continue\r\n\r\n");
                    }
                    var body = new byte[length];
                    var read = 0;
                    while (read < length)
                    {
                        var n = stream.Read(body, read, length - read);
                        if (n <= 0)
                            break;
                        read += n;
                    }
                    var request = new SeenRequest
                    {
                        Method = first[0],
                        PathAndQuery = first[1],
                        Body = Encoding.UTF8.GetString(body, 0, read)
                    };
                    Requests.Add(request);
                    _answer(request, stream);
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
