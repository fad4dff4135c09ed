/*
 * Read-only lookup of port info by key, over a dictionary that the caller supplies and that is
 * kept by reference.
 */
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
    public class ExternalNetworkPortStorage
    {
        /// <summary>
        /// An unknown key yields a new info object built with false, which is not stored, so every
        /// miss returns a fresh object.
        /// </summary>
        public ExternalNetworkPortInfo this[int portKey]
        {
            get
            {
                if (!_externalNetworkPorts.ContainsKey(portKey))
                    return new ExternalNetworkPortInfo(portKey, false);

                return _externalNetworkPorts[portKey];
            }
        }

        private readonly Dictionary<int, ExternalNetworkPortInfo> _externalNetworkPorts;

        public ExternalNetworkPortStorage(Dictionary<int, ExternalNetworkPortInfo> externalNetworkPorts)
        {
            _externalNetworkPorts = externalNetworkPorts;
        }
    }
}
