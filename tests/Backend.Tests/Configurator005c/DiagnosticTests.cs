using System.Collections.Generic;
using System.Net.NetworkInformation;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.Diagnostic.StatisticCollector.Model;
using Configurator.Diagnostic.StatisticCollector.ViewModel;
using Xunit;
using PingReply = Configurator.Diagnostic.StatisticCollector.PingReply;

namespace Backend.Tests.Configurator005c
{
    /// <summary>The ping statistics of the camera connection test (NetworkDiagnosticTool shown by PingStatisticViewModel).</summary>
    public class DiagnosticTests
    {
        [Fact]
        public void PingStatistics_CountLostPings_AndTheRoundTripsOfTheAnsweredOnes()
        {
            var camera = new Replies(new PingReply(IPStatus.Success, 10), new PingReply(IPStatus.TimedOut, 0), new PingReply(IPStatus.Success, 30));
            var tool = new NetworkDiagnosticTool(camera, 5);
            var statistics = new PingStatisticViewModel(tool) { UsePing = true };

            camera.OnLastReply = tool.Stop;
            Assert.True(tool.StartAsync().Wait(5000));

            Assert.Equal(20, statistics.IcmpAvgReplyTime.Value);
            Assert.Equal(30, statistics.IcmpMaxReplyTime.Value);
            Assert.Equal(100.0 / 3, statistics.IcmpPacketLostPercentage.Value, 6);
            statistics.Dispose();
            Assert.Equal(0, statistics.IcmpAvgReplyTime.Value);
        }

        /// <summary>The camera as the connection test's sender pings it: these replies.</summary>
        private sealed class Replies : IPingSenderFactory, IPingSender
        {
            private readonly Queue<PingReply> _replies;
            public System.Action OnLastReply;

            public Replies(params PingReply[] replies)
            {
                _replies = new Queue<PingReply>(replies);
            }

            public IPingSender GetPingSender() { return this; }

            public PingReply Send(int timeout)
            {
                lock (_replies)
                {
                    var reply = _replies.Dequeue();
                    if (_replies.Count == 0)
                        OnLastReply(); // the tool still reports this reply, then stops at its pause
                    return reply;
                }
            }

            public PingReply Send(int timeout, byte[] buffer) { return Send(timeout); }
        }
    }
}
