using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    /// <summary>The server machine's network adapters that are up (not the loopback), with their unicast addresses.</summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class GetNetworkAdaptersRequestProcessor : SingleObjectRequestProcessor<GetNetworkAdaptersRequest, List<NetworkAdapterInfo>>
    {
        protected override List<NetworkAdapterInfo> ProcessAndGetResult(GetNetworkAdaptersRequest request)
        {
            var result = new List<NetworkAdapterInfo>();
            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                var properties = adapter.GetIPProperties();
                var unicast = properties.UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork || a.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    .ToArray();
                result.Add(new NetworkAdapterInfo
                {
                    ServiceName = adapter.Name,
                    Description = adapter.Description,
                    MacAddress = adapter.GetPhysicalAddress().ToString(),
                    IpAddresses = unicast.Select(a => a.Address.ToString()).ToArray(),
                    IpSubnets = unicast.Select(a => a.IPv4Mask == null ? string.Empty : a.IPv4Mask.ToString()).ToArray(),
                    DefaultIpGateways = properties.GatewayAddresses.Select(g => g.Address.ToString()).ToArray(),
                    DnsServers = properties.DnsAddresses.Select(d => d.ToString()).ToArray()
                });
            }
            return result;
        }
    }
}
