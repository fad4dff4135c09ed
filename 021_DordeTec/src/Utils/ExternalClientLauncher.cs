using System;
using System.Diagnostics;
using System.IO;
using Gardalor.Config;

namespace DordeTec.Utils
{
    /// <summary>
    /// Starts the viewing client (MelneDor.exe, installed beside the standalone host) signed in with a login: the client's
    /// command line as the updater (006) starts it, then the extra arguments.
    /// </summary>
    public class ExternalClientLauncher
    {
        public const string ClientExeName = "MelneDor.exe";

        public void StartClient(Credentials credentials, string additionalCommandLineArgs)
        {
            var arguments = string.Format("-server {0} -port {1} -user \"{2}\" -ph {3} -usertype {4}", credentials.ServerIp,
                credentials.ServerPort, credentials.UserName, credentials.Password, credentials.AuthInfo.IsExternalUser ? "External" : "Standart");
            if (!string.IsNullOrEmpty(additionalCommandLineArgs))
                arguments += " " + additionalCommandLineArgs;
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ClientExeName), arguments);
        }
    }
}
