/*
 * Event arguments carrying the DeviceInformation of a device reported through IDeviceFinder's
 * DeviceFound event.
 */
using System;
using System.Net.NetworkInformation;

namespace Gardalor.Discovery
{
    public class DeviceFoundArgs : EventArgs
    {
        public DeviceInformation DeviceInformation;

        public DeviceFoundArgs(DeviceInformation deviceInformation)
        {
            DeviceInformation = deviceInformation;
        }
    }
}
