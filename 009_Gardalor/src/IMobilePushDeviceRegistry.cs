/*
 * Service contract holding MobilePushDeviceInfo entries, with register, update and remove calls
 * that each return a bool.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.MobilePush;

public interface IMobilePushDeviceRegistry : IService
{
	IEnumerable<MobilePushDeviceInfo> Devices { get; }

	bool RemoveDevice(MobilePushDeviceInfo device);

	bool UpdateDevice(MobilePushDeviceInfo device);

	bool RegisterDevice(MobilePushDeviceInfo device);
}
