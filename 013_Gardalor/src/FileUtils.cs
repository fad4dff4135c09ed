using System.IO;

namespace Gardalor
{
    /// <summary>Files of the client programs.</summary>
    public static class FileUtils
    {
        /// <summary>Writes the file whole, making its folder first when there is none.</summary>
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, bytes);
        }
    }
}
