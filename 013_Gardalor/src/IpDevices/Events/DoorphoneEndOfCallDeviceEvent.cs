namespace Gardalor.IpDevices.Events
{
    /// <summary>
    /// Describes an event of ending calling on doorphone button
    /// </summary>
    /// <remarks>
    /// Полученное событие должно быть передано сервису, вызывающему устройство,
    /// чтобы он мог освободить ресурсы
    /// Also should be sended when ringing is off.
    /// </remarks>
    public class DoorphoneEndOfCallDeviceEvent : IpDeviceEvent
    {
    }
}
