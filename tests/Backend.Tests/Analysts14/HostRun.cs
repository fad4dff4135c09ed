using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Backend.Tests.MainServer041;

namespace Backend.Tests.Analysts14
{
    /// <summary>Waits, for the host tests of the plug-ins, until an event of a channel is in the server's archive of events.</summary>
    internal static class HostRun
    {
        public static bool WaitForEvent(LicensedServer server, Guid channelId, string eventName, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!server.Server.ArchivedEvents(channelId).Contains(eventName))
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds))
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }
    }
}
