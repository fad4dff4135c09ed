/*
 * Carries one ping statistics update: average and maximum round-trip time and the lost-packet
 * percentage.
 */
namespace Configurator.Diagnostic.StatisticCollector
{
    using System;

    public class PingStatisticEventArgs : EventArgs
    {
        public double AvgTripTime { get; set; }

        public double LostPacketPercentage { get; set; }

        public long MaxTripTime { get; set; }
    }
}
