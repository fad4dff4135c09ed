using System;

namespace Gardalor.Util
{
    /// <summary>The bounds that stand for "no time" in the archive's time ranges.</summary>
    public static class TimeConstants
    {
        public static readonly DateTime MinTime = DateTime.MinValue;

        public static readonly DateTime MaxTime = DateTime.MaxValue;
    }

    /// <summary>Sizes as the settings keep them (MB).</summary>
    public static class SizeHelper
    {
        /// <summary>The given percentage of a size.</summary>
        public static int GetPercent(int size, int percent)
        {
            return (int)((long)size * percent / 100);
        }
    }

    /// <summary>The forms in which the clients show times.</summary>
    public static class DateFormats
    {
        public const string FullDateTime = "dd.MM.yyyy HH:mm:ss";
    }
}
