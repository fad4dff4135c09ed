using System.ComponentModel;

namespace Configurator.TabServers.ListServers
{
    public enum ServerStorageStatus
    {
        [Description("ConfigStorage.States.Connect")] Connect = 0,
        [Description("ConfigStorage.States.Disconnect")] Disconnect = 1,
        [Description("ConfigStorage.States.Main")] Main = 2,
        /// <summary>
        /// NeedUpdate reuses the Connect key, so the user sees the same text as Connect.
        /// </summary>
        [Description("ConfigStorage.States.Connect")] NeedUpdate = 3,
        /// <summary>The name under which the servers list reads Connect (the storage answers).</summary>
        Available = Connect
    }
}
