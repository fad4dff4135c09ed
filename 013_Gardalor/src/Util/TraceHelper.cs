using System;
using Gardalor;

namespace Common.Helpers
{
    /// <summary>The log of the faults that a screen catches and goes on after.</summary>
    public static class Trace
    {
        public static void Log(Exception e, string info)
        {
            Logger.LogException(e, info);
        }
    }
}
