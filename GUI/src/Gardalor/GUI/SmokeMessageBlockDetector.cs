using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.GUI
{
    /// <summary>The steps that a client program's smoke test (a start with -smoketest) marks as reached.</summary>
    public static class SmokeMessageBlockFlags
    {
        public static class Configurator
        {
            public const string Connected = "Configurator.Connected";
            public const string ConfigNotNull = "Configurator.ConfigNotNull";
        }
    }

    /// <summary>
    /// A smoke test's record (a start with -smoketest): the steps reached are marked, and the end of the test writes
    /// them to the log; outside a smoke test nothing is kept.
    /// </summary>
    public static class SmokeMessageBlockDetector
    {
        private static readonly HashSet<string> Flags = new HashSet<string>();

        public static bool IsSmokeTest
        {
            get { return Environment.GetCommandLineArgs().Any(a => string.Equals(a, "-smoketest", StringComparison.OrdinalIgnoreCase)); }
        }

        public static void SetFlag(string flag)
        {
            if (!IsSmokeTest)
                return;
            lock (Flags)
                Flags.Add(flag);
        }

        public static void StopSmokeTest()
        {
            if (!IsSmokeTest)
                return;
            lock (Flags)
                Logger.LogInfo("Smoke test reached: " + string.Join(", ", Flags.OrderBy(f => f)));
        }
    }
}
