/*
 * Pairs credentials with an ordered list of finder and verificator pairs. AddTools appends a pair.
 * GetTools returns the live list, not a copy, so callers can change it.
 */
using System.Collections.Generic;
using System.Net;


namespace Gardalor.IpDevices.Discovery
{
    public class DiscoveryKit
    {
        public NetworkCredential AuthInformation { get; set; }

        private readonly List<DiscoveryToolsContainer> _tools = new List<DiscoveryToolsContainer>();

        public List<DiscoveryToolsContainer> GetTools()
        {
            return _tools;
        }

        public void AddTools(IDeviceFinder finder, IDeviceVerificator verificator)
        {
            _tools.Add(new DiscoveryToolsContainer(finder, verificator));
        }
    }
}
