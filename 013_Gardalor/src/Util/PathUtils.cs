namespace Gardalor.Util
{
    public static class PathUtils
    {
        /// <summary>The name of a drive or mount point as it is shown: without the separator at its end ("C:\" is "C:").</summary>
        public static string GetCorrectDriveName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var trimmed = name.TrimEnd('\\', '/');
            return trimmed.Length == 0 ? name : trimmed;
        }
    }

    public static class DateTimeExtention
    {
        /// <summary>How the clients write a date and time.</summary>
        public const string DefaultFormat = "dd.MM.yyyy HH:mm:ss";
    }
}

namespace Gardalor.Util
{
    public static class FormatUtils
    {
        /// <summary>The folder of a drive that the archive is written to, unless the drive's settings name another.</summary>
        public const string ArchivePath = "Archive";
    }
}
