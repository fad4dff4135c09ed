/*
 * Launches an external client after startup when the command line supplies a server IP, port, user
 * and password hash. The constructor decides this once and builds the Credentials, and
 * LaunchClientIfNeeded polls the server for up to ten minutes before starting the client.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Logging;
using Gardalor.Server;
using DordeTec.Utils;

namespace DordeTec
{
    public class ClientAutostarter
    {
        private readonly bool _needtoRunClient;
        private readonly Credentials _credentials;
        private const int TimeToWaitLimitInMinutes = 10;

        public ClientAutostarter(CommandLineArgs cmdLineArgs)
        {
            // A null argument set leaves _needtoRunClient false and _credentials null, so
            // LaunchClientIfNeeded returns immediately.
            if (cmdLineArgs == null)
                return;

            var user = cmdLineArgs.UserName;
            var pass = cmdLineArgs.PassHash;
            var ip = cmdLineArgs.ServerIp;
            var port = cmdLineArgs.ServerPort;
            var type = cmdLineArgs.IsExternalUser ? UserType.External : UserType.Local;
            // A port of -1 counts as absent; all four values must be present for a launch.
            _needtoRunClient = port != -1 && !string.IsNullOrEmpty(ip) && !string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(pass);

            if (_needtoRunClient) _credentials = new Credentials(ip, port, user, pass, type);
        }

        /// <summary>
        /// As async void, it returns to the caller at the first await, and no exception can reach
        /// the caller, so each one is caught and logged here.
        /// </summary>
        public async void LaunchClientIfNeeded()
        {
            try
            {
                if (!_needtoRunClient) return;

                var serverAccessible = await WaitServerOnlineAsync();
                if (!serverAccessible) return;

                var clientLauncher = new ExternalClientLauncher();
                clientLauncher.StartClient(_credentials, "");
            }
            catch (Exception e) { Log.Error(e, "error when trying to autostart client"); }
        }

        private async Task<bool> WaitServerOnlineAsync()
        {
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed.Minutes < TimeToWaitLimitInMinutes)
            {
                // Each probe runs as a long-running task, and a failed probe waits 5 seconds, so
                // at most about 120 probes fit in the 10-minute limit.
                var serverOnline = await Task.Factory.StartNew(CheckServerOnline, TaskCreationOptions.LongRunning).ConfigureAwait(continueOnCapturedContext: false);
                if (!serverOnline) { await Task.Delay(5000); continue; }

                stopwatch.Reset();
                return true;
            }

            return false;
        }

        private bool CheckServerOnline()
        {
            try
            {
                IDisposable socket;
                // The socket is created and disposed at once; reaching the return means the
                // constructor did not throw, which is the only reachability test.
                using (socket = new TcpSocket(new ServerInfoRequest(_credentials.GetServerUrl())));
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
