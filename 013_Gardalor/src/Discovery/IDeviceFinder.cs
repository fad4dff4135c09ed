/*
 * Contract for a named device search that runs between StartSearch and StopSearch and raises
 * DeviceFound with DeviceFoundArgs.
 */
using System;
using System.Net.NetworkInformation;

namespace Gardalor.Discovery
{
    public interface IDeviceFinder
    {
        string Name { get; }

        void StartSearch();

        void StopSearch();

        event EventHandler<DeviceFoundArgs> DeviceFound;
    }
}
