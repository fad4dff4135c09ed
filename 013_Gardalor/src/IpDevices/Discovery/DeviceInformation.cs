/*
 * Describes one device found during discovery: its address, finder, brand, model, ONVIF flag,
 * extra string parameters and named ports. The constructor creates both dictionaries, so callers
 * can add entries without null checks.
 */
using System;
using System.Collections.Generic;


namespace Gardalor.IpDevices.Discovery
{
    public class DeviceInformation
    {
        public String IpAddress { get; set; }

        public String FinderName { get; set; }

        public Type FinderType { get; set; }

        public String BrandName { get; set; }

        public String ModelName { get; set; }

        public bool SupportsOnvif { get; set; }

        public Dictionary<String, String> AdditionalParameters { get; set; }

        public Dictionary<String, DiscoveryPort> Ports { get; set; }

        public DeviceInformation()
        {
            AdditionalParameters = new Dictionary<string, string>();

            Ports = new Dictionary<string, DiscoveryPort>();
        }

        /// <summary>
        /// Without a key, a new Guid string is used, so unnamed ports never collide. Passing an
        /// explicit key that already exists makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void AddPort(int portValue, int defaultValue, string key = null)
        {
            if(key == null)
                key = Guid.NewGuid().ToString();
            Ports.Add(key, new DiscoveryPort(portValue, defaultValue));
        }
    }
}
