namespace Gardalor.IpDevices.Events
{    
    /// <summary>
    /// Describes an event of going to disconnect
    /// </summary>
    /// <remarks>
    /// Инициировать это событие может сервис, например, при закрытии окна отображения потока.
    /// При получении этого запроса поток должно закрыть соединение и выйти без возникновения ошибок. 
    /// </remarks>
    public class DisconnectingDeviceEvent : StreamTypeRelatedDeviceEvent
    {        
    }
}
