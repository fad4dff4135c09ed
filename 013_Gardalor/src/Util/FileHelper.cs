using System.IO;

namespace Gardalor.Util
{
    public static class FileHelper
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>Writes the file, making its folder first.</summary>
        public static void WriteAllBytes(string path, byte[] bytes)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, bytes);
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }
    }
}
