/*
 * Bundles discovery credentials with a list of finder and verificator pairs.
 */
using System.Collections.Generic;
using System.Net;

namespace Gardalor.Discovery
{
    public class DiscoveryKit
    {
        public NetworkCredential AuthInformation { get; set; }

        private readonly List<DiscoveryToolsContainer> _tools = new List<DiscoveryToolsContainer>();

        /// <summary>
        /// Returns the live list, not a copy, so any change a caller makes affects this kit.
        /// </summary>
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
