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
                var addresses = adapter.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork || a.Address.AddressFamily == AddressFamily.InterNetworkV6)
                    .Select(a => a.Address.ToString()).ToArray();
                result.Add(new NetworkAdapterInfo
                {
                    ServiceName = adapter.Name,
                    MacAddress = adapter.GetPhysicalAddress().ToString(),
                    IpAddresses = addresses
                });
            }
            return result;
        }
    }
}
