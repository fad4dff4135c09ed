using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace Configurator.Diagnostic.StatisticCollector
{
    /// <summary>Pings one address (PingSender).</summary>
    internal interface IPingSender
    {
        PingReply Send(int timeout);

        PingReply Send(int timeout, byte[] buffer);
    }

    /// <summary>Makes the sender that pings the camera under test (the connection test hands it in).</summary>
    internal interface IPingSenderFactory
    {
        IPingSender GetPingSender();
    }
}

namespace Configurator.Diagnostic.StatisticCollector.Model
{
    /// <summary>
    /// Pings the camera every pingDelayMs until Stop and, after each reply, reports the statistics since Start: the
    /// average and the longest round trip of the answered pings (ms) and the share of lost ones (%).
    /// </summary>
    internal class NetworkDiagnosticTool : IDisposable
    {
        private const int PingTimeoutMs = 1000;

        private readonly IPingSenderFactory _pingSenderFactory;
        private readonly int _pingDelayMs;
        private CancellationTokenSource _stop;

        public event EventHandler<PingStatisticEventArgs> StatisticUpdated;

        public NetworkDiagnosticTool(IPingSenderFactory pingSenderFactory, int pingDelayMs)
        {
            _pingSenderFactory = pingSenderFactory;
            _pingDelayMs = pingDelayMs;
        }

        public async Task StartAsync()
        {
            var stop = new CancellationTokenSource();
            var previous = Interlocked.Exchange(ref _stop, stop);
            previous?.Cancel();
            var sender = _pingSenderFactory.GetPingSender();
            long sent = 0, lost = 0, totalTripTime = 0, maxTripTime = 0;
            while (!stop.IsCancellationRequested)
            {
                PingReply reply;
                try
                {
                    reply = sender.Send(PingTimeoutMs);
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc, "Ошибка при отправке ping");
                    reply = new PingReply(IPStatus.Unknown, 0);
                }
                sent++;
                if (reply.Status == IPStatus.Success)
                {
                    totalTripTime += reply.RoundtripTime;
                    maxTripTime = Math.Max(maxTripTime, reply.RoundtripTime);
                }
                else
                {
                    lost++;
                }
                var answered = sent - lost;
                StatisticUpdated?.Invoke(this, new PingStatisticEventArgs
                {
                    AvgTripTime = answered == 0 ? 0 : (double)totalTripTime / answered,
                    MaxTripTime = maxTripTime,
                    LostPacketPercentage = 100.0 * lost / sent,
                });
                try
                {
                    await Task.Delay(_pingDelayMs, stop.Token);
                }
                catch (TaskCanceledException)
                {
                    return;
                }
            }
        }

        public void Stop()
        {
            Interlocked.Exchange(ref _stop, null)?.Cancel();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
