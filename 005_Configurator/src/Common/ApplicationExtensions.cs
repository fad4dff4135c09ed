using System;
using System.IO;

namespace Configurator
{
    /// <summary>The file helpers with which the configurator keeps its own settings file (ConfiguratorConfig).</summary>
    internal static class ApplicationExtensions
    {
        /// <summary>Writes the bytes to the file (its folder is created); false when it can't be written.</summary>
        public static bool SaveFile(string fileName, byte[] data)
        {
            try
            {
                var folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllBytes(fileName, data);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, fileName);
                return false;
            }
        }

        /// <summary>The bytes of the file, or null when there is no such file.</summary>
        public static byte[] LoadFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return null;
            return File.ReadAllBytes(fileName);
        }
    }
}
