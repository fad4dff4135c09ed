using System;

namespace SolveTro
{
    /// <summary>
    /// Carries the load result and the user group; those members stand in ConfigLoader.cs.
    /// </summary>
    public delegate void ConfigLoadedEventHandler(object source, ConfigLoadedEventArgs arg);

    public partial class ConfigLoadedEventArgs : EventArgs
    {
    }
}
