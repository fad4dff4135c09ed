using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Backend.Tests.MainServer041
{
    /// <summary>The main server as the README starts it: mono 041_ZenraRio.exe in its folder, until /status answers.</summary>
    public sealed class RunningServer : IDisposable
    {
        private Process _process;

        public RunningServer(ServerFolder folder, params string[] environment)
        {
            Folder = folder;
            folder.WriteConfig();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder.Path, "041_ZenraRio.exe") + "\"")
            {
                UseShellExecute = false,
                WorkingDirectory = folder.Path,
                RedirectStandardOutput = true,
            };
            // NAME=value pairs of the server's environment.
            foreach (var variable in environment)
                start.EnvironmentVariables[variable.Substring(0, variable.IndexOf('='))] = variable.Substring(variable.IndexOf('=') + 1);
            _process = Process.Start(start);
            _process.OutputDataReceived += (sender, e) => { };
            _process.BeginOutputReadLine();
            var deadline = DateTime.UtcNow.AddSeconds(40);
            while (!Answers())
            {
                if (_process.HasExited || DateTime.UtcNow > deadline)
                    throw new InvalidOperationException("The server did not start: " + folder.ReadLog());
                Thread.Sleep(300);
            }
        }

        public ServerFolder Folder { get; private set; }

        public bool HasExited => _process.HasExited;

        public string BaseUrl => "http://127.0.0.1:" + Folder.Port;

        public HttpWebResponse Request(string method, string pathAndQuery, string body = null, string user = null, string password = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl + pathAndQuery);
            request.Method = method;
            request.Proxy = null;
            request.Timeout = 30000;
            if (user != null)
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        public static string ReadText(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        private bool Answers()
        {
            try
            {
                using (var response = Request("GET", "/status"))
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_process != null && !_process.HasExited)
                _process.Kill();
            _process?.WaitForExit(10000);
            _process = null;
        }
    }
}
