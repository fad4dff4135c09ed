// Stand-in for innounp.exe (the Inno Setup unpacker, a Windows tool that no package serves). It takes the
// command line that UpdateUnpacker gives it, `-e -b -y -d"<destination>" "<installer>"`, and unpacks the
// installer's files into the destination, overwriting (-y) and flat (-e). The installer it reads is a zip
// archive of the installer's files (here an installer is packed that way), not an Inno Setup executable.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

internal static class Program
{
    private static int Main(string[] args)
    {
        var destination = args.Where(a => a.StartsWith("-d")).Select(a => a.Substring(2).Trim('"')).FirstOrDefault();
        var installer = args.LastOrDefault(a => !a.StartsWith("-"));
        if (string.IsNullOrEmpty(destination) || string.IsNullOrEmpty(installer) || !File.Exists(installer))
        {
            Console.Error.WriteLine("usage: innounp -e -b -y -d<destination> <installer>");
            return 1;
        }
        try
        {
            Directory.CreateDirectory(destination);
            using (var archive = ZipFile.OpenRead(installer))
            {
                foreach (var entry in archive.Entries.Where(e => e.Name.Length > 0))
                    entry.ExtractToFile(Path.Combine(destination, entry.Name), true);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 2;
        }
    }
}
