using LtvGorizont.Client.Plugins.Interfaces;

namespace AutoZoom
{
    /// <summary>
    /// Carries no data; the event is registered with the host only by its type.
    /// </summary>
    public class AutoZoomEvent : ExternalEvent
    {

    }
}
