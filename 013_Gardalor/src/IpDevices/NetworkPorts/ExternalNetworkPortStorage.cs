/*
 * A read-only lookup of port info by integer key. It reads through the dictionary that the caller
 * passed in, so later changes to that dictionary show up here.
 */
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.NetworkPorts
{
    public class ExternalNetworkPortStorage
    {
        private readonly Dictionary<int, ExternalNetworkPortInfo> _externalNetworkPorts;

        public ExternalNetworkPortInfo this[int portKey]
        {
            get
            {
                // A missing key returns a new ExternalNetworkPortInfo built from the key and
                // false. Each miss creates a fresh object, and nothing is added to the dictionary.
                return !_externalNetworkPorts.ContainsKey(portKey) ? new ExternalNetworkPortInfo(portKey, false) : _externalNetworkPorts[portKey];
            }
        }

        public ExternalNetworkPortStorage(Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts)
        {
            _externalNetworkPorts = externalNetworkPorts;
        }
    }
}
