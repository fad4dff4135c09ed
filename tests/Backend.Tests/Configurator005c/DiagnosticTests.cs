using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Configurator.Diagnostic;
using Configurator.Diagnostic.ConnectionStatus;
using Configurator.Diagnostic.LogVisualizer.ViewModel;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.Diagnostic.StatisticCollector.Model;
using Configurator.Diagnostic.StatisticCollector.ViewModel;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Xunit;
using PingReply = Configurator.Diagnostic.StatisticCollector.PingReply;

namespace Backend.Tests.Configurator005c
{
    /// <summary>
    /// The camera connection test: its ping statistics (NetworkDiagnosticTool shown by PingStatisticViewModel), and its
    /// status from the device's stream events and the check of the camera's ports (DeviceDiagnoster).
    /// </summary>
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

        [Fact]
        public void ConnectionTest_StatusFollowsTheStreamsEvents_AndTheCamerasPorts()
        {
            var open = new TcpListener(IPAddress.Loopback, 0);
            open.Start();
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            var ports = new Ports(((IPEndPoint)open.LocalEndpoint).Port, closedPort);
            var camera = new SecChannel { Id = Guid.NewGuid(), AddressPoint = "127.0.0.1" };
            var statuses = new List<ErrorType>();
            try
            {
                using (var diagnoster = new DeviceDiagnoster(new Replies(), ports, ports, new ChannelConnectionSettings(camera)))
                {
                    diagnoster.DeviceTestingResultChanged += statuses.Add;
                    // The test's start (ChannelConnectionTestingVm.StreamQuery) lists the ports and starts the diagnoster.
                    ports.RaisePortsDescriptionsChanged();
                    diagnoster.Start();
                    // The start's check of both ports (its rows end their processing last): one answers, so no error.
                    var rows = diagnoster.LogViewModel.SimpleLogVisualizerViewModel.PortsCheckerViewModel.PortsStatus;
                    Assert.Equal(2, rows.Count);
                    for (var i = 0; i < 100 && rows.Any(r => r.IsProccessing); i++)
                        Thread.Sleep(50);
                    Assert.Equal(new[] { true, false }, rows.Select(r => r.IsSuccess));

                    diagnoster.ProcessEvent(new DeviceEstablishedPhysicalConnectionEvent { StreamTypesMask = ChannelStreamTypes.MainVideo });
                    // A new attempt on the main stream checks the ports again: one does not answer.
                    diagnoster.ProcessEvent(new DeviceConnectionAttemptEvent { StreamTypesMask = ChannelStreamTypes.MainVideo });
                    diagnoster.ProcessEvent(new DeviceUnauthorizedErrorEvent { StreamTypesMask = ChannelStreamTypes.MainVideo });
                    diagnoster.ProcessEvent(new DeviceEstablishedPhysicalConnectionEvent { StreamTypesMask = ChannelStreamTypes.MainVideo });
                    Assert.Equal(new[] { ErrorType.Undefined, ErrorType.Success, ErrorType.Warning, ErrorType.Error, ErrorType.Success }, statuses.ToArray());

                    // The camera goes away: no port answers after the disconnection.
                    open.Stop();
                    diagnoster.ProcessEvent(new DeviceDisconnectingEvent { StreamTypesMask = ChannelStreamTypes.MainVideo });
                    Assert.Equal(ErrorType.Error, statuses[statuses.Count - 1]);
                    Assert.True(diagnoster.ConnectionStatusViewModel.AllPortsAreUnavailable);
                    Assert.Contains("DeviceUnauthorizedErrorEvent", diagnoster.LogViewModel.AdvancedLogVisualizerViewModel.LogRecords);
                    diagnoster.ProcessEvent(new DeviceConnectionAttemptEvent { StreamTypesMask = ChannelStreamTypes.MainSound });
                    Assert.Equal(1, diagnoster.StatisticViewModel.ConnectionStatisticViewModel.ConnectionAttemptTrying.Value); // the main video's attempts

                    diagnoster.Stop();
                    diagnoster.ProcessEvent(new DeviceEstablishedPhysicalConnectionEvent { StreamTypesMask = ChannelStreamTypes.MainVideo });
                    Assert.Equal(ErrorType.Error, statuses[statuses.Count - 1]);
                }
            }
            finally
            {
                open.Stop();
            }
        }

        [Fact]
        public void PortsList_IgnoresTheResultOfAPortThatHasNoRow()
        {
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var ports = new Ports(((IPEndPoint)closed.LocalEndpoint).Port);
            closed.Stop();
            var camera = new SecChannel { Id = Guid.NewGuid(), AddressPoint = "127.0.0.1" };
            var checker = new NetworkPortsCollectionAvailabilityChecker(ports, camera);
            using (var list = new PortsCheckerViewModel(checker, ports, new ChannelConnectionSettings(camera)))
            {
                ports.RaisePortsDescriptionsChanged();
                list.Clear();
                checker.CheckNetworkPortsAvailibility(ports.GetPortsDescriptions(camera, true));
                Assert.Empty(list.PortsStatus);
            }
        }

        /// <summary>
        /// The camera's ports as the camera editor describes them (one answering TCP port, one not), checked at the
        /// camera's address.
        /// </summary>
        private sealed class Ports : INetworkPortsDescriptionsProvider, INetworkPortAvailabilityCheckerFactory, INetworkPortAvailabilityChecker
        {
            private readonly int[] _ports;
            private string _address;

            public Ports(params int[] ports)
            {
                _ports = ports;
            }

            public event Action PortsDescriptionsChanged;

            public void RaisePortsDescriptionsChanged() { PortsDescriptionsChanged?.Invoke(); }

            public IEnumerable<NetworkPortDescription> GetPortsDescriptions(SecChannel chDef, bool addHttpPortDescription)
            {
                var result = new List<NetworkPortDescription>();
                foreach (var port in _ports)
                    result.Add(new NetworkPortDescription { PortType = Gardalor.IpDevices.NetworkPorts.NetworkPortType.Remote, ProtocolType = ProtocolType.Tcp, PortKey = port, PortValue = port, LocalizedPortName = "port " + port });
                return result;
            }

            public INetworkPortAvailabilityChecker Create(SecChannel chDef)
            {
                _address = chDef.AddressPoint;
                return this;
            }

            /// <summary>A remote TCP port is available when it takes a connection (area a's checker is not built yet).</summary>
            public async Task<bool> CheckNetworkPortAvailibilityAsync(NetworkPortDescription portDescription)
            {
                var result = true;
                using (var client = new TcpClient())
                {
                    try
                    {
                        await client.ConnectAsync(_address, portDescription.PortValue);
                    }
                    catch (SocketException)
                    {
                        result = false;
                    }
                }
                return result;
            }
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
