/*
 * Callback signature a device search uses to hand over one found device's information.
 */
namespace Gardalor.Discovery
{
    public delegate void DeviceFoundDelegate(DeviceInformation devInfo);
}
