/*
 * Static helpers shared by device code: finding an assembly's folder on disk, and a global started
 * flag.
 */
using System;
using System.IO;
using System.Reflection;

namespace Gardalor.IpDevices
{
    public static class IpDevicesCommon
    {
        public static string GetAssemblyDirectory(Assembly assembly)
        {
            // CodeBase is a URI, so its path is unescaped, turning %20 back into spaces, before
            // the directory is taken.
            var uriBuilder = new UriBuilder(assembly.CodeBase);
            var physicallyLocation = Uri.UnescapeDataString(uriBuilder.Path);
            return Path.GetDirectoryName(physicallyLocation);
        }

        /// <summary>
        /// Marked volatile so that writes from one thread are seen by readers on other threads. It
        /// starts as true.
        /// </summary>
        public static volatile bool SystemStarted = true;
    }
}
