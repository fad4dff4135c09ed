using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Backend.Tests.ClientServer009;
using Configurator.TabServers;
using Configurator.TabServers.ListServers;
using Configurator.TabServers.OneServerInfo;
using Gardalor;
using Gardalor.Config;
using Xunit;

namespace Backend.Tests.Configurator005srv
{
    /// <summary>
    /// The servers tab's address editor: entering edit mode asks the server for its machine's network adapters
    /// (GetNetworkAdaptersRequest through ServerHardwareInfoProvider) and offers their addresses under a header,
    /// each once, IPv4 before IPv6.
    /// </summary>
    public class ServerAddressAndPortEditorTests
    {
        [Fact]
        public void EditMode_OffersTheServerMachinesAdapterAddresses()
        {
            using (var server = new TestServer())
            {
                server.States.State = ServerStates.Started;   // past its licence check, as the tab finds a server
                var uri = new Uri(server.Url);
                var secServer = new SecServer { Id = Guid.NewGuid(), Ip = uri.Host, Port = uri.Port };
                var hardware = new ServerHardwareInfoProvider(server.Url, TestServer.Credentials(TestServer.SuperUser, TestServer.SuperPassword));
                var editor = new ServerAddressAndPortEditorVm(new ServerItemVm(secServer), null, new CommonConfig(), null, null, null, null, hardware, null);

                editor.IsEditMode = true;
                for (int i = 0; i < 100 && editor.NetworkAdapterAddresses.Count == 0; i++)
                    Thread.Sleep(100);

                var machine = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(a => a.OperationalStatus == OperationalStatus.Up && a.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .SelectMany(a => a.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork).Select(a => a.ToString()).ToList();
                Assert.NotEmpty(machine);   // the test machine has a network
                Assert.True(editor.NetworkAdapterAddresses[0].IsHeader);
                var offered = editor.NetworkAdapterAddresses.Skip(1).Select(a => a.Address).ToList();
                Assert.All(machine, a => Assert.Contains(a, offered));
                Assert.Equal(offered.Count, offered.Distinct().Count());
                var firstV6 = offered.FindIndex(a => a.StartsWith("["));
                Assert.True(firstV6 < 0 || offered.Skip(firstV6).All(a => a.StartsWith("[")));
                Assert.True(editor.AdaptersIsAvailable);
            }
        }
    }
}
