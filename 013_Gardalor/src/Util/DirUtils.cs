using System;

namespace Gardalor.Util
{
    /// <summary>Folders of the running program.</summary>
    public static class DirUtils
    {
        /// <summary>The program's own folder (where Web/, Logs/ and the settings files lie).</summary>
        public static string GetBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
