using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Backend.Tests.Updater006
{
    /// <summary>
    /// Folders for a run of the updater (CallevelGorizontUpdater.exe) as a child process under Mono: an update
    /// package (the updater and the stand-ins under installer names), a client, NVR and server folders, Mono's
    /// registry, and the stand-ins' journal. Paths are lower case, as the updater lower-cases registry values.
    /// </summary>
    internal sealed class UpdaterSandbox : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "updater006-" + Guid.NewGuid().ToString("N"));
        public string Package => Path.Combine(Root, "pkg");
        public string Client => Path.Combine(Root, "client");
        public string Journal => Path.Combine(Root, "journal.log");
        public string Registry => Path.Combine(Root, "reg");
        public static readonly string StandIn = FindStandIn();

        public static string LogFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizont", "Logs_ZendeBex");
        public static string ExitCodeFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizontConfig", "UpdaterExitCode");

        public UpdaterSandbox(params string[] installers)
        {
            Directory.CreateDirectory(Package);
            Directory.CreateDirectory(Client);
            Directory.CreateDirectory(Path.Combine(Root, "home"));
            var updaterDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in new[] { "CallevelGorizontUpdater.exe", "UpdaterCommon.dll", "058_CommonTools.dll" })
                File.Copy(Path.Combine(updaterDir, file), Path.Combine(Package, file));
            foreach (var installer in installers)
                File.Copy(StandIn, Path.Combine(Package, installer));
            File.Copy(StandIn, Path.Combine(Client, "MelneDor.exe"));
            File.WriteAllText(Path.Combine(Client, "data.txt"), "old");
        }

        public string Updater => Path.Combine(Package, "CallevelGorizontUpdater.exe");

        /// <summary>Runs the updater with the given command-line text; the exit code.</summary>
        public int Run(string arguments, string updater = null)
        {
            updater = updater ?? Updater;
            var start = new ProcessStartInfo("mono", "\"" + updater + "\" " + arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(updater)
            };
            start.EnvironmentVariables["PATH"] = Path.Combine(Path.GetDirectoryName(StandIn), "path") + ":" + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["HOME"] = Path.Combine(Root, "home");
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            start.EnvironmentVariables["OUTSIDE_PROGRAMS_JOURNAL"] = Journal;
            using (var process = Process.Start(start))
            {
                if (!process.WaitForExit(180000))
                {
                    process.Kill();
                    throw new TimeoutException("The updater did not end: " + arguments);
                }
                return process.ExitCode;
            }
        }

        /// <summary>Waits (programs started without waiting write late) until the journal holds the line.</summary>
        public bool JournalHas(string line)
        {
            for (var i = 0; i < 100; i++)
            {
                if (File.Exists(Journal) && File.ReadAllLines(Journal).Contains(line))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public string[] JournalLines => File.Exists(Journal) ? File.ReadAllLines(Journal) : new string[0];

        /// <summary>The log of a run named by its first argument.</summary>
        public static string ReadLog(string runName)
        {
            var file = Directory.GetFiles(LogFolder, runName + "_Log_*.txt").Single();
            return File.ReadAllText(file);
        }

        /// <summary>Writes the string values (name, value, name, value …) of a key into Mono's registry (HKLM) as Mono
        /// stores them: a folder per key.</summary>
        public void WriteRegistryValues(string key, params string[] namesAndValues)
        {
            var dir = Path.Combine(new[] { Registry, "LocalMachine" }.Concat(key.ToLowerInvariant().Split('\\')).ToArray());
            Directory.CreateDirectory(dir);
            var values = Enumerable.Range(0, namesAndValues.Length / 2).Select(i => $"<value name=\"{namesAndValues[2 * i]}\"\ntype=\"string\">{namesAndValues[2 * i + 1]}</value>\n");
            File.WriteAllText(Path.Combine(dir, "values.xml"), "<values>\n" + string.Concat(values) + "</values>\n");
        }

        public string ReadRegistryValues(string key)
        {
            var file = Path.Combine(new[] { Registry, "LocalMachine" }.Concat(key.ToLowerInvariant().Split('\\')).Concat(new[] { "values.xml" }).ToArray());
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        private static string FindStandIn()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Backend.slnx")))
                dir = dir.Parent;
            var config = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).Parent.Name;
            return Path.Combine(dir.FullName, "stubs", "UpdateOutsidePrograms", "bin", config, "net48", "OutsideProgram.exe");
        }

        public void Dispose()
        {
            // Programs that the updater started without waiting can still be writing to the journal.
            for (var attempt = 0; attempt < 10 && Directory.Exists(Root); attempt++)
            {
                try
                {
                    Directory.Delete(Root, true);
                }
                catch (IOException)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }
}
