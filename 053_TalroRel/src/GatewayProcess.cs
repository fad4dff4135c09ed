using System;

namespace TalroRel
{
    /// <summary>Ends the gateway's process.</summary>
    internal static class GatewayProcess
    {
        public static void Exit(int exitCode)
        {
            Environment.Exit(exitCode);
        }
    }
}
