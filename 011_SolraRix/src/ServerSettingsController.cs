using Gardalor;

namespace ServerSettings.GUI
{
    /// <summary>
    /// The module of the server's settings in the programs beside the server. The tray monitor adds it; nothing in the
    /// repository tells of a service it registers, so it registers none.
    /// </summary>
    public class ServerSettingsController : ProductSubmodule
    {
    }
}
