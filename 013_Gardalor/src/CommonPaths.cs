using System;
using System.IO;

namespace Gardalor
{
    /// <summary>Folders that the programs of one machine share.</summary>
    public static class CommonPaths
    {
        /// <summary>
        /// The config storage's folder (its backups in ConfigStorageBackup): CallevelGorizontConfig/ConfigStorage under
        /// the machine's common application data (ProgramData on Windows, /usr/share under Mono).
        /// </summary>
        public static string ConfigStorageDir
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "CallevelGorizontConfig", "ConfigStorage");
            }
        }
    }
}
