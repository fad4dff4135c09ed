using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Gardalor.FileSystem
{
    /// <summary>Packs files into a zip archive, each under its file name (the folders are dropped).</summary>
    internal static class ArchiveHelper
    {
        public static void ZipFiles(IEnumerable<string> filesFullPath, string outputFileFullPath)
        {
            using (var output = File.Create(outputFileFullPath))
            using (var archive = new ZipArchive(output, ZipArchiveMode.Create))
            {
                foreach (var filePath in filesFullPath)
                    archive.CreateEntryFromFile(filePath, Path.GetFileName(filePath));
            }
        }

        public static Task ZipFilesAsync(IEnumerable<string> filesFullPath, string outputFileFullPath)
        {
            return Task.Run(() => ZipFiles(filesFullPath, outputFileFullPath));
        }
    }
}
