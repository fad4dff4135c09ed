// Stand-in for the outside programs that an update starts: the server, client, player and .NET installers, the
// Windows tools (sc, reg.exe, cmd, shutdown) and the client or server that the updater starts again. None of them
// can run here. It is copied into an update package under an installer's or a program's name, and path/ holds
// scripts that start it under a tool's name. It writes one line to the journal (OUTSIDE_PROGRAMS_JOURNAL, else
// outside-programs.log beside it): the name it was started under and its arguments. Then it exits with 0, except as
// reg.exe, which exports or imports a registry key (RegistryFile.cs) and exits with its code.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UpdateOutsidePrograms
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var name = Environment.GetEnvironmentVariable("OUTSIDE_PROGRAM_NAME")
                       ?? Path.GetFileName(typeof(Program).Assembly.Location);
            var journal = Environment.GetEnvironmentVariable("OUTSIDE_PROGRAMS_JOURNAL")
                          ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outside-programs.log");
            var line = string.Join(" ", new[] { name }.Concat(args.Select(a => a.Contains(' ') ? "\"" + a + "\"" : a)));
            var bytes = Encoding.UTF8.GetBytes(line + Environment.NewLine);
            using (var stream = new FileStream(journal, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
            {
                // Stand-ins started at once (a server and the reboot) take turns: a lock on the first byte.
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        stream.Lock(0, 1);
                        break;
                    }
                    catch (IOException) when (attempt < 100)
                    {
                        Thread.Sleep(50);
                    }
                }
                stream.Seek(0, SeekOrigin.End);
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
                stream.Unlock(0, 1);
            }
            return name == "reg.exe" ? RegistryFile.Run(args) : 0;
        }
    }
}
