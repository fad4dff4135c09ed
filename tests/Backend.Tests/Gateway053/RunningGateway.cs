using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.Util;

namespace Backend.Tests.Gateway053
{
    /// <summary>
    /// The mobile gateway as the README starts it: a copy of 053_TalroRel's build output run under Mono with
    /// -settings (GatewaySettings on a free port, base64) and -serverid, reading the backup config that the test
    /// writes where the gateway reads it (CommonPaths.ConfigStorageDir/ConfigStorageBackup/BackupConfig.CmnConf;
    /// the file that stood there is put back afterwards). The main server that the config names is not running.
    /// </summary>
    public sealed class RunningGateway : IDisposable
    {
        public static readonly string BackupFile = Path.Combine(CommonPaths.ConfigStorageDir, "ConfigStorageBackup", "BackupConfig.CmnConf");

        private readonly string _savedBackup = BackupFile + ".test-saved";
        private Process _process;

        /// <param name="serverFolder">The folder of the main server beside which the gateway runs: the gateway takes its Config (the server's settings) and Plugins.</param>
        public RunningGateway(CommonConfig config, Guid serverId, string extraModule = null, int port = 0, string serverFolder = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "gateway053-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(GatewayBuildFolder, Folder);
            foreach (var sub in serverFolder == null ? new string[0] : new[] { "Config", "Plugins" })
                CopyDirectory(Path.Combine(serverFolder, sub), Path.Combine(Folder, sub));
            if (extraModule != null)
            {
                Directory.CreateDirectory(Path.Combine(Folder, "Modules"));
                File.Copy(extraModule, Path.Combine(Folder, "Modules", Path.GetFileName(extraModule)));
            }
            if (File.Exists(BackupFile) && !File.Exists(_savedBackup))
                File.Copy(BackupFile, _savedBackup);
            WriteBackupConfig(config);

            Port = port == 0 ? FreePort() : port;
            var settings = new GatewaySettings { Port = Port };
            _process = Start("-settings " + Convert.ToBase64String(SerializationHelper.Serialize(settings)) + " -serverid " + serverId);
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!Answers())
            {
                if (_process.HasExited || DateTime.UtcNow > deadline)
                    throw new InvalidOperationException("The gateway did not start: " + ReadLog());
                Thread.Sleep(200);
            }
        }

        public string Folder { get; private set; }

        public int Port { get; private set; }

        public string BaseUrl => "http://127.0.0.1:" + Port;

        /// <summary>The gateway's build output beside the tests' (same configuration).</summary>
        public static string GatewayBuildFolder
        {
            get
            {
                var testDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var configuration = testDir.Parent.Name;
                var root = testDir;
                while (!File.Exists(Path.Combine(root.FullName, "Backend.slnx")))
                    root = root.Parent;
                return Path.Combine(root.FullName, "053_TalroRel", "bin", configuration, "net48");
            }
        }

        public static void WriteBackupConfig(CommonConfig config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(BackupFile));
            File.WriteAllBytes(BackupFile, SerializationHelper.Serialize(config));
        }

        /// <summary>Runs the gateway in a fresh copy with the arguments and waits for it to end; its exit code.</summary>
        public static int RunToExit(string arguments, out string log)
        {
            var folder = Path.Combine(Path.GetTempPath(), "gateway053-" + Guid.NewGuid().ToString("N"));
            CopyDirectory(GatewayBuildFolder, folder);
            using (var process = Process.Start(StartInfo(folder, arguments)))
            {
                process.OutputDataReceived += (sender, e) => { };
                process.BeginOutputReadLine();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException("The gateway did not end");
                }
                log = ReadLog(folder);
                return process.ExitCode;
            }
        }

        public HttpWebResponse Get(string pathAndQuery, int timeoutMs = 120000, bool basicAuth = false)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + pathAndQuery);
            if (basicAuth)
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(GatewayConfig.UserName + ":" + GatewayConfig.Password));
            request.Timeout = timeoutMs;
            request.ReadWriteTimeout = timeoutMs;
            request.Proxy = null;
            return GetResponse(request);
        }

        public HttpWebResponse Post(string pathAndQuery, byte[] body, string contentType = "application/octet-stream")
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + pathAndQuery);
            request.Method = "POST";
            request.Proxy = null;
            request.ContentType = contentType;
            request.ContentLength = body.Length;
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            return GetResponse(request);
        }

        public static byte[] ReadAll(HttpWebResponse response)
        {
            using (response)
            using (var stream = response.GetResponseStream())
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        public string ReadLog()
        {
            return ReadLog(Folder);
        }

        private static string ReadLog(string folder)
        {
            var logs = Path.Combine(folder, "Logs");
            if (!Directory.Exists(logs))
                return string.Empty;
            var text = new StringBuilder();
            foreach (var file in Directory.GetFiles(logs, "*.log"))
            {
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                    text.AppendLine(reader.ReadToEnd());
            }
            return text.ToString();
        }

        private static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        private bool Answers()
        {
            try
            {
                using (var response = Get("/crossdomain.xml", 2000))
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }

        private Process Start(string arguments)
        {
            var process = Process.Start(StartInfo(Folder, arguments));
            process.OutputDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            return process;
        }

        private static ProcessStartInfo StartInfo(string folder, string arguments)
        {
            return new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "053_TalroRel.exe") + "\" " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
                RedirectStandardOutput = true,
            };
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            if (_process != null && !_process.HasExited)
                _process.Kill();
            _process?.WaitForExit(10000);
            _process = null;
            if (File.Exists(_savedBackup))
            {
                File.Copy(_savedBackup, BackupFile, true);
                File.Delete(_savedBackup);
            }
            else if (File.Exists(BackupFile))
                File.Delete(BackupFile);
            try
            {
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
