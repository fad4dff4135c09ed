namespace Gardalor.IpDevices.Events
{
    /// <summary>
    /// Describes an event of calling on doorphone button
    /// </summary>
    /// <remarks>
    /// Полученное событие должно быть передано сервису, вызывающему устройство,
    /// чтобы он мог установить установить соединение, отправить уведомление и т.п.
    /// Когда сервис собирается установить соединение, устройство должно передать на сервер видео с вызывной панели. 
    /// </remarks>
    public class DoorphoneCallDeviceEvent : IpDeviceEvent
    {
    }
}
