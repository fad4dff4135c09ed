/*
 * A stream-related event whose only added data is the read-only DelayMs value.
 */
namespace Gardalor.IpDevices.Events
{
    public class NextConnectionAttemptWillBeDeviceEvent : StreamTypeRelatedDeviceEvent
    {
        public readonly int DelayMs;

        public NextConnectionAttemptWillBeDeviceEvent(int delayMs)
        {
            DelayMs = delayMs;
        }
    }
}
