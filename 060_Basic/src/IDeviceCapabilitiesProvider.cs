/*
 * Fetches device capabilities with the Begin/End asynchronous pattern.
 */
using Gardalor.IpDevices;
using System;
public interface IDeviceCapabilitiesProvider
{
	IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state);
	DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult);
}
