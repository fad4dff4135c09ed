using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Backend.Tests.Automation041
{
    /// <summary>A mail server for the tests on a free port of this machine: plain SMTP without sign-in; it keeps each mail's text and when it came.</summary>
    internal sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<Tuple<DateTime, string>> _mails = new List<Tuple<DateTime, string>>();

        public SmtpListener()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        /// <summary>The first mail (its arrival and text) that passes the test, waiting for it; null when none comes in time.</summary>
        public Tuple<DateTime, string> WaitForMail(Func<string, bool> test, int seconds)
        {
            var watch = Stopwatch.StartNew();
            lock (_mails)
            {
                while (true)
                {
                    var mail = _mails.Find(m => test(m.Item2));
                    var left = TimeSpan.FromSeconds(seconds) - watch.Elapsed;
                    if (mail != null || left <= TimeSpan.Zero)
                        return mail;
                    Monitor.Wait(_mails, left);
                }
            }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (var client = _listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        try
                        {
                            Talk(new StreamReader(stream, Encoding.ASCII), new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" });
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Talk(StreamReader reader, StreamWriter writer)
        {
            writer.WriteLine("220 localhost");
            StringBuilder data = null;
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (data != null)
                {
                    if (line != ".")
                    {
                        data.AppendLine(line.StartsWith(".") ? line.Substring(1) : line);
                        continue;
                    }
                    lock (_mails)
                    {
                        _mails.Add(Tuple.Create(DateTime.Now, data.ToString()));
                        Monitor.PulseAll(_mails);
                    }
                    data = null;
                    writer.WriteLine("250 OK");
                    continue;
                }
                var verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "QUIT")
                {
                    writer.WriteLine("221 bye");
                    return;
                }
                if (verb == "DATA")
                    data = new StringBuilder();
                writer.WriteLine(verb == "DATA" ? "354 go on" : "250 OK");
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
