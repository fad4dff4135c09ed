using System;

namespace SolveTro
{
    /// <summary>
    /// Carries no data, so the event alone signals that configuration has loaded.
    /// </summary>
    public delegate void ConfigLoadedEventHandler(object source, ConfigLoadedEventArgs arg);

    public class ConfigLoadedEventArgs : EventArgs
    {
    }
}
