/*
 * Wraps System.Net.NetworkInformation.Ping for one fixed address and reduces each reply to its
 * status and round-trip time. The result is returned as this namespace's own PingReply, which has
 * the same name as the framework type.
 */
namespace Configurator.Diagnostic.StatisticCollector
{
    using System.Net.NetworkInformation;

    internal class PingReply
    {
        public PingReply(IPStatus status, long roundtripTime)
        {
            Status = status;
            RoundtripTime = roundtripTime;
        }

        public IPStatus Status { get; set; }

        public long RoundtripTime { get; set; }
    }

    internal class PingSender : IPingSender
    {
        private readonly Ping _ping;
        private readonly string _ipAddress;

        public PingSender(string ipAddress)
        {
            _ping = new Ping();
            _ipAddress = ipAddress;
        }

        public PingReply Send(int timeout)
        {
            // The call blocks until a reply arrives or the timeout, in milliseconds, expires. A
            // timeout comes back as the reply's status, not as an exception.
            var pingReply = _ping.Send(_ipAddress, timeout);
            return new PingReply(pingReply.Status, pingReply.RoundtripTime);
        }

        public PingReply Send(int timeout, byte[] buffer)
        {
            var pingReply = _ping.Send(_ipAddress, timeout, buffer);
            return new PingReply(pingReply.Status, pingReply.RoundtripTime);
        }
    }
}
