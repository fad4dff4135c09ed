extern alias zenrario;
using System;
using System.IO;
using System.Threading;
using Backend.Tests.MainServer041;
using DordeTec;
using DordeTec.Utils;
using Gardalor;
using Xunit;

namespace Backend.Tests.StandaloneHost021
{
    /// <summary>
    /// The standalone host's starts of the client: its command line (-run_client) and the autostart once the server
    /// answers. The client beside the host is stubs/UpdateOutsidePrograms under the client's name, which journals how
    /// it was started.
    /// </summary>
    public sealed class ClientLaunchTests : IDisposable
    {
        private readonly string _client = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ExternalClientLauncher.ClientExeName);
        private readonly string _journal = Path.Combine(Path.GetTempPath(), "standalone-client-" + Guid.NewGuid().ToString("N") + ".log");

        public ClientLaunchTests()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Backend.slnx")))
                dir = dir.Parent;
            var config = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).Parent.Name;
            File.Copy(Path.Combine(dir.FullName, "stubs", "UpdateOutsidePrograms", "bin", config, "net48", "OutsideProgram.exe"), _client, true);
            Environment.SetEnvironmentVariable("OUTSIDE_PROGRAMS_JOURNAL", _journal);
        }

        private string WaitForClient(int seconds)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < deadline)
            {
                if (File.Exists(_journal) && File.ReadAllText(_journal).Length > 0)
                    return File.ReadAllText(_journal).Trim();
                Thread.Sleep(200);
            }
            return null;
        }

        [Fact]
        public void RunClientCommandStartsTheClientOnTheLocalServerAndOtherCommandsArePassedOver()
        {
            CommandLineArgumentsManager.ProcessCommands(new StandaloneCommandExcecutor(),
                new[] { "-port", "8090", "-run_client", "user=\"admin\"", "password=\"5f4dcc3b\"", "-nvr" });

            Assert.Equal("MelneDor.exe -server 127.0.0.1 -port 8080 -user admin -ph 5f4dcc3b -usertype Standart", WaitForClient(20));
        }

        [Fact]
        public void AutostartWaitsForTheRunningServerThenStartsTheClientWithTheLoginOfTheCommandLine()
        {
            using (var folder = new ServerFolder())
            {
                var args = zenrario::Gardalor.CommandLineArgs.Parse(new[] { "DordeTec.exe", "-server", "127.0.0.1", "-port", folder.Port.ToString(),
                    "-user", ServerFolder.UserName, "-ph", "e5e9fa1b", "-usertype", "External" });
                new ClientAutostarter(args).LaunchClientIfNeeded();
                Assert.Null(WaitForClient(3));

                using (new RunningServer(folder))
                    Assert.Equal("MelneDor.exe -server 127.0.0.1 -port " + folder.Port + " -user operator -ph e5e9fa1b -usertype External", WaitForClient(30));
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OUTSIDE_PROGRAMS_JOURNAL", null);
            File.Delete(_client);
            File.Delete(_journal);
        }
    }
}
