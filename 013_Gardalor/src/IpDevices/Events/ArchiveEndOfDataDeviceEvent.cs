/*
 * Carries nothing but the inherited StreamTypesMask; the type itself is the message.
 */
namespace Gardalor.IpDevices.Events
{
    public class ArchiveEndOfDataDeviceEvent : StreamTypeRelatedDeviceEvent
    {
    }
}
