namespace Gardalor.IpDevices.Events
{
    /// <summary>
    /// Определяет события, когда устройство отвечает аналогом motion detected, но показывает, что никаких событий нет
    /// </summary>
    public class NoMotionDetectedDeviceEvent : IpDeviceEvent
    {
        public NoMotionDetectedDeviceEvent()
        {
        }
    }
}
