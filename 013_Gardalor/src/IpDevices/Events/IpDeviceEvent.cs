/*
 * An empty abstract base that the device event classes derive from, either directly or through
 * StreamTypeRelatedDeviceEvent.
 */
namespace Gardalor.IpDevices.Events
{
    public abstract class IpDeviceEvent
    {
    }
}
