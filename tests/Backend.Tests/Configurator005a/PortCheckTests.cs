using System.Net;
using System.Net.Sockets;
using Configurator.Common;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.Config;
using Gardalor.IpDevices.NetworkPorts;
using Xunit;

namespace Backend.Tests.Configurator005a
{
    /// <summary>
    /// The camera editor's port check: the checker that the configurator makes for a channel (at the host of its
    /// address) tries each of the camera's stream ports; an open port is available, a closed one is not.
    /// </summary>
    public class PortCheckTests
    {
        [Fact]
        public void PortCheck_TheCamerasOpenStreamPortIsAvailableAndAClosedOneIsNot()
        {
            var camera = new TcpListener(IPAddress.Loopback, 0);
            camera.Start();
            try
            {
                int open = ((IPEndPoint)camera.LocalEndpoint).Port;
                var channel = new SecChannel { AddressPoint = "127.0.0.1:" + open };
                var checker = new NetworkPortAvailabilityCheckerFactory().Create(channel);

                Assert.True(checker.CheckNetworkPortAvailibilityAsync(
                    new NetworkPortDescription { PortType = NetworkPortType.Stream, ProtocolType = ProtocolType.Tcp, PortValue = open }).Result);
                Assert.False(checker.CheckNetworkPortAvailibilityAsync(
                    new NetworkPortDescription { PortType = NetworkPortType.Stream, ProtocolType = ProtocolType.Tcp, PortValue = 1 }).Result);
            }
            finally
            {
                camera.Stop();
            }
        }
    }
}
