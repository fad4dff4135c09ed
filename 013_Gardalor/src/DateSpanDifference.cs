using System;

namespace Gardalor
{
    /// <summary>Time elapsed since a moment taken from Environment.TickCount (wrap-around safe).</summary>
    public static class DateSpanDifference
    {
        public static bool CalculateIfLargerThan(int startTicks, int milliseconds)
        {
            return unchecked(Environment.TickCount - startTicks) > milliseconds;
        }
    }

    public static class TickCountExtensions
    {
        /// <summary>More than the given milliseconds passed since startTicks (Environment.TickCount).</summary>
        public static bool IsElapsed(this int startTicks, int milliseconds)
        {
            return DateSpanDifference.CalculateIfLargerThan(startTicks, milliseconds);
        }
    }

    /// <summary>How the server program runs.</summary>
    public static class ServerEnvironment
    {
        /// <summary>Debug mode: the gateway's video routes skip the user's access checks. Off unless a program sets it.</summary>
        public static bool DebugModeActivated { get; set; }

        /// <summary>The folder of the server's program.</summary>
        public static string GetServerFolder()
        {
            return Gardalor.Util.DirUtils.GetBaseDirectory();
        }

        /// <summary>The name of the server's process, as the system lists it.</summary>
        public static string GetServerProcessName()
        {
            using (var process = System.Diagnostics.Process.GetCurrentProcess())
                return process.ProcessName;
        }
    }
}
