/*
 * Declares a service holding mobile push devices, with enumeration, a membership check, and add
 * and remove operations that return a bool.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushDeviceRegistry : IService
{
    IEnumerable<MobilePushDeviceInfo> Devices { get; }

    bool ContainsDevice(MobilePushDeviceInfo device);
    bool AddDevice(MobilePushDeviceInfo device);
    bool RemoveDevice(MobilePushDeviceInfo device);
}
