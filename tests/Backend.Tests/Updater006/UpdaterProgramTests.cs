using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Backend.Tests.Updater006
{
    /// <summary>
    /// The updater's modes, each run as a user runs it: CallevelGorizontUpdater.exe under Mono, on a package and
    /// folders of the test, with the outside programs replaced by stubs/UpdateOutsidePrograms. One class, so the
    /// runs (which share the exit-code file) follow one another.
    /// </summary>
    public class UpdaterProgramTests
    {
        private const string ServerInstaller = "callevelgorizont server installer.exe";
        private const string ClientInstaller = "melnedor client installer.exe";
        private const string ClientUpdateKey = @"Software\Callevel-Albetec\CallevelAlbetecClientUpdate";
        private const string ServerUninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\CallevelAlbetecServer_is1";

        private static string NewRunName() => "t" + Guid.NewGuid().ToString("N");

        private static string ClientArgs(UpdaterSandbox box) => $"-pname MelneDor.exe -server 127.0.0.1 -port 8080 -user \"Иван Петров\" -pass 0a1b -usertype 1 -clientpath {box.Client}";

        [Fact]
        public void ServerUpdateRunsTheServerInstallerSilently()
        {
            using (var box = new UpdaterSandbox(ServerInstaller))
            {
                Assert.Equal(0, box.Run(NewRunName() + " -serverupdate " + ClientArgs(box)));
                Assert.Equal(new[] { ServerInstaller + " /verysilent" }, box.JournalLines);
            }
        }

        [Fact]
        public void ClientUpdateWithVersionBacksUpInstallsAndRestartsTheClient()
        {
            using (var box = new UpdaterSandbox(ClientInstaller))
            {
                Assert.Equal(0, box.Run(NewRunName() + " -clientupdate -version 1.10 " + ClientArgs(box)));

                Assert.Equal("old", File.ReadAllText(Path.Combine(box.Package, "MelneDorClientUpdaterBackup", "data.txt")));
                Assert.True(box.JournalHas($"{ClientInstaller} /verysilent /DIR={box.Client}"));
                // The quoted user name came through whole.
                Assert.True(box.JournalHas("MelneDor.exe -server 127.0.0.1 -port 8080 -user \"Иван Петров\" -ph 0a1b -usertype 1 -noautoupdate"));
            }
        }

        [Fact]
        public void ClientUpdateInstallsNet461WhereOnlyNet46IsInstalled()
        {
            const string netInstaller = "NDP461-KB3102436-x86-x64-AllOS-ENU.exe";
            using (var box = new UpdaterSandbox(ClientInstaller, netInstaller))
            {
                box.WriteRegistryValues(@"Software\Microsoft\NET Framework Setup\NDP\v4\Full", "Release", "393295");
                Assert.Equal(0, box.Run(NewRunName() + " -clientupdate -version 1.10 " + ClientArgs(box)));
                Assert.True(box.JournalHas(netInstaller + " /passive /norestart"));
            }
        }

        [Fact]
        public void ClientUpdateWithVersionEndsAHelperRunningFromTheClientFolderWhileOtherProcessesEnd()
        {
            using (var box = new UpdaterSandbox(ClientInstaller))
            {
                // Processes that end one after another, every 50 ms for 15 s, so that some end while the updater
                // scans the processes; then a helper that runs from the client folder.
                var ending = Enumerable.Range(1, 300).Select(i => Process.Start("sleep", (i * 0.05).ToString(CultureInfo.InvariantCulture))).ToList();
                File.Copy("/bin/sleep", Path.Combine(box.Client, "helper"));
                var helper = Process.Start(Path.Combine(box.Client, "helper"), "600");
                try
                {
                    Assert.Equal(0, box.Run(NewRunName() + " -clientupdate -version 1.10 " + ClientArgs(box)));
                    Assert.True(helper.WaitForExit(10000));
                }
                finally
                {
                    foreach (var process in ending.Concat(new[] { helper }).Where(p => !p.HasExited))
                        process.Kill();
                }
            }
        }

        [Fact]
        public void ClientUpdateWithVersionRestartsTheClientAsUnsuccessfulWhenTheInstallerFails()
        {
            using (var box = new UpdaterSandbox())
            {
                File.WriteAllText(Path.Combine(box.Package, ClientInstaller), "not a program");
                var runName = NewRunName();
                Assert.Equal(1, box.Run(runName + " -clientupdate -version 1.10 " + ClientArgs(box)));

                Assert.True(box.JournalHas("MelneDor.exe -server 127.0.0.1 -port 8080 -user \"Иван Петров\" -ph 0a1b -usertype 1 -noautoupdate -unsuccessfullUpdate"));
                Assert.Contains("Бэкап успешно восстановлен.", UpdaterSandbox.ReadLog(runName));
            }
        }

        [Fact]
        public void ClientUpdateWithoutVersionTakesThe109UpdaterWhoseWindowIsWpf()
        {
            using (var box = new UpdaterSandbox(ClientInstaller))
            {
                var runName = NewRunName();
                // WPF does not load under Mono: the 1.09 updater's Update, which ends in its window, stops there.
                Assert.Equal(1, box.Run(runName + " -clientupdate " + ClientArgs(box)));
                Assert.Contains("PresentationFramework", UpdaterSandbox.ReadLog(runName));
                Assert.Empty(box.JournalLines);
            }
        }

        [Fact]
        public void ClientUpdateWithoutClientPathEndsWithErrorUnknown()
        {
            using (var box = new UpdaterSandbox(ClientInstaller))
            {
                var runName = NewRunName();
                Assert.Equal(1, box.Run(runName + " -clientupdate -version 1.10 -pname MelneDor.exe -server 127.0.0.1 -user admin"));
                Assert.Contains("Не задан параметр -clientpath", UpdaterSandbox.ReadLog(runName));
                Assert.Empty(box.JournalLines);
            }
        }

        private static string MakeNvrFolders(UpdaterSandbox box)
        {
            var nvr = Path.Combine(box.Root, "nvr");
            Directory.CreateDirectory(Path.Combine(nvr, "new", "MelneDorClientUpdate"));
            Directory.CreateDirectory(Path.Combine(nvr, "backup"));
            Directory.CreateDirectory(Path.Combine(nvr, "server"));
            File.WriteAllText(Path.Combine(nvr, "new", "server.dll"), "v2");
            File.WriteAllText(Path.Combine(nvr, "backup", "server.dll"), "v1");
            File.WriteAllText(Path.Combine(nvr, "server", "server.dll"), "v1");
            File.Copy(UpdaterSandbox.StandIn, Path.Combine(nvr, "server", "Server.exe"));
            return nvr;
        }

        private static string NvrArgs(string nvr) =>
            $"-nvrmode -sourcefolder {nvr}/new -backupfolder {nvr}/backup -destinationfolder {nvr}/server -pname {nvr}/server/Server.exe -pwait CallevelGorizontServer";

        [Fact]
        public void NvrModeCopiesTheNewVersionRegistersTheClientPackageAndStartsTheServer()
        {
            using (var box = new UpdaterSandbox("CalviRa Installer.exe"))
            {
                var nvr = MakeNvrFolders(box);
                Assert.Equal(0, box.Run(NvrArgs(nvr)));

                Assert.Equal("v2", File.ReadAllText(Path.Combine(nvr, "server", "server.dll")));
                Assert.Contains($">{nvr}/server/MelneDorClientUpdate<", box.ReadRegistryValues(ClientUpdateKey));
                Assert.True(box.JournalHas("Server.exe"));
                Assert.True(box.JournalHas("CalviRa Installer.exe /verysilent"));
                // No .NET 4.6.1 in Mono's registry: the updater asks for a reboot when it is done.
                Assert.True(box.JournalHas("cmd /C shutdown -f -r -t 5"));
            }
        }

        [Fact]
        public void NvrModeRestoresTheBackupWhenTheCopyFails()
        {
            using (var box = new UpdaterSandbox())
            {
                var nvr = MakeNvrFolders(box);
                // A folder of the new version that stands as a file in the server folder: the files before it are
                // copied, then the copy fails.
                Directory.CreateDirectory(Path.Combine(nvr, "new", "plugins"));
                File.WriteAllText(Path.Combine(nvr, "server", "plugins"), "a file");

                Assert.Equal(4, box.Run(NvrArgs(nvr)));
                Assert.Equal("v1", File.ReadAllText(Path.Combine(nvr, "server", "server.dll")));
                Assert.True(box.JournalHas("Server.exe"));
            }
        }

        [Fact]
        public void NvrModeWithALockedFileRebootsAndRunsAgainFromTheExternalArgsFile()
        {
            using (var box = new UpdaterSandbox())
            {
                var nvr = MakeNvrFolders(box);
                // A file that cannot be opened counts as locked: a link to nothing.
                var link = Path.Combine(nvr, "backup", "locked.dll");
                System.Diagnostics.Process.Start("ln", $"-s {box.Root}/nothing {link}").WaitForExit();
                // A fresh home: the RunOnce key does not exist yet.
                var runOnce = Path.Combine(box.Root, "home", ".mono", "registry", "CurrentUser", "software", "microsoft", "windows", "currentversion", "runonce");

                Assert.Equal(0, box.Run(NvrArgs(nvr)));
                Assert.Equal("v1", File.ReadAllText(Path.Combine(nvr, "server", "server.dll")));
                Assert.True(box.JournalHas("shutdown.exe -r -t 0 -f"));
                var argsFile = Path.Combine(box.Package, "externalArgsFile");
                Assert.Contains($"&quot;{box.Updater}&quot; -externalargs &quot;{argsFile}&quot;", File.ReadAllText(Path.Combine(runOnce, "values.xml")));

                // After the reboot, Windows runs what RunOnce holds.
                File.Delete(link);
                Assert.Equal(0, box.Run($"-externalargs \"{argsFile}\""));
                Assert.Equal("v2", File.ReadAllText(Path.Combine(nvr, "server", "server.dll")));
            }
        }

        [Fact]
        public void NoArgumentsEndWithErrorUnknown()
        {
            using (var box = new UpdaterSandbox(ServerInstaller))
            {
                Assert.Equal(1, box.Run(""));
                Assert.Empty(box.JournalLines);
            }
        }

        [Fact]
        public void ModesAreTakenInOrderNvrThenCentralThenServerThenClient()
        {
            using (var box = new UpdaterSandbox(ServerInstaller, ClientInstaller))
            {
                var nvr = MakeNvrFolders(box);
                Assert.Equal(0, box.Run("x -serverupdate " + NvrArgs(nvr)));
                Assert.Equal("v2", File.ReadAllText(Path.Combine(nvr, "server", "server.dll")));
                Assert.True(box.JournalHas("Server.exe"));
                Assert.DoesNotContain(box.JournalLines, l => l.StartsWith(ServerInstaller));
                // The reboot is started without waiting: let it write before the journal is cleared.
                Assert.True(box.JournalHas("cmd /C shutdown -f -r -t 5"));

                File.Delete(box.Journal);
                Assert.Equal(0, box.Run(NewRunName() + " -clientupdate -version 1.10 -serverupdate " + ClientArgs(box)));
                Assert.Equal(new[] { ServerInstaller + " /verysilent" }, box.JournalLines);
            }
        }

        private static string MakeServerInstallation(UpdaterSandbox box)
        {
            var server = Path.Combine(box.Root, "cas", "server");
            Directory.CreateDirectory(Path.Combine(server, "plugins"));
            File.WriteAllText(Path.Combine(server, "server.dll"), "v1");
            File.WriteAllText(Path.Combine(server, "plugins", "p.dll"), "v1");
            box.WriteRegistryValues(ServerUninstallKey, "InstallLocation", server, "DisplayVersion", "1.0");
            return server;
        }

        [Fact]
        public void CentralUpdateBacksUpInstallsWritesTheExitCodeAndTheBackupRevertsIt()
        {
            using (var box = new UpdaterSandbox(ServerInstaller))
            {
                var server = MakeServerInstallation(box);
                Assert.Equal(0, box.Run("-safeserverupdate"));

                Assert.Equal("0", File.ReadAllText(UpdaterSandbox.ExitCodeFile));
                var backup = Path.Combine(box.Package, "Backup");
                Assert.Equal("v1", File.ReadAllText(Path.Combine(backup, "Binaries", "plugins", "p.dll")));
                Assert.True(File.Exists(Path.Combine(backup, "CallevelGorizontUpdater.exe")));
                var journal = box.JournalLines;
                Assert.Equal("sc stop CallevelGorizontServer", journal.First());
                Assert.Contains("\"DisplayVersion\"=\"1.0\"", File.ReadAllText(Path.Combine(backup, "Registry", "RegistryBackup3_x64.reg")));
                Assert.Equal(new[] { ServerInstaller + " /verysilent", "sc start CallevelGorizontServer" }, journal.Skip(journal.Length - 2));

                // The new version, then the revert by the updater that the backup holds.
                File.WriteAllText(Path.Combine(server, "server.dll"), "v2");
                box.WriteRegistryValues(ServerUninstallKey, "InstallLocation", server, "DisplayVersion", "2.0");
                File.Delete(box.Journal);
                Assert.Equal(0, box.Run("-serverrevert", Path.Combine(backup, "CallevelGorizontUpdater.exe")));

                Assert.Equal("v1", File.ReadAllText(Path.Combine(server, "server.dll")));
                Assert.Contains("type=\"string\">1.0<", box.ReadRegistryValues(ServerUninstallKey));
                Assert.Equal("sc stop CallevelGorizontServer", box.JournalLines.First());
                Assert.Equal("sc start CallevelGorizontServer", box.JournalLines.Last());
                Assert.Equal("0", File.ReadAllText(UpdaterSandbox.ExitCodeFile));
            }
        }

        [Fact]
        public void CentralUpdateErrorsGoToTheExitCodeFile()
        {
            using (var box = new UpdaterSandbox())
            {
                MakeServerInstallation(box);

                // No server installer in the package.
                Assert.Equal(9, box.Run("-safeserverupdate"));
                Assert.Equal("9", File.ReadAllText(UpdaterSandbox.ExitCodeFile));
                Assert.Empty(box.JournalLines);

                // No backup beside the updater.
                Assert.Equal(8, box.Run("-serverrevert"));
                Assert.Equal("8", File.ReadAllText(UpdaterSandbox.ExitCodeFile));

                // An installer that fails: the backup comes back and the server starts again.
                File.WriteAllText(Path.Combine(box.Package, ServerInstaller), "not a program");
                Assert.Equal(4, box.Run("-safeserverupdate"));
                Assert.Equal("4", File.ReadAllText(UpdaterSandbox.ExitCodeFile));
                Assert.Equal("sc start CallevelGorizontServer", box.JournalLines.Last());
            }
        }

        private static string[] ParseArgs(string commandLine)
        {
            var parse = typeof(ZendeBex.Program).GetMethod("ParseArgs", BindingFlags.NonPublic | BindingFlags.Static);
            return (string[])parse.Invoke(null, new object[] { commandLine });
        }

        [Fact]
        public void ParseArgsKeepsQuotedValuesWholeAndSkipsTheExecutablePath()
        {
            Assert.Equal(new[] { "name", "-user", "Иван Петров", "-clientpath", @"C:\Program Files\Client" },
                ParseArgs("\"C:\\Program Files\\Updater.exe\" name -user \"Иван Петров\" -clientpath \"C:\\Program Files\\Client\""));
            // Unquoted, as Mono gives a path without spaces.
            Assert.Equal(new[] { "name", "-user", "Иван Петров" }, ParseArgs("/opt/upd/Updater.exe name  -user \"Иван Петров\""));
            Assert.Empty(ParseArgs("/opt/upd/Updater.exe"));
        }
    }
}
