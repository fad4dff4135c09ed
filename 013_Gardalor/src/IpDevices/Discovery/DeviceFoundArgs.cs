/*
 * Event arguments that carry the DeviceInformation of one device. The public field can be replaced
 * after construction.
 */
using System;

namespace Gardalor.IpDevices.Discovery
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
