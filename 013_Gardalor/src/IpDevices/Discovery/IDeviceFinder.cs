/*
 * Device discovery started and stopped on demand, announcing finds through DeviceFound.
 */
using System;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Discovery
{
    public interface IDeviceFinder
    {
        string Name { get; }
        void StartSearch();
        void StopSearch();

        event EventHandler<DeviceFoundArgs> DeviceFound;
    }
}
