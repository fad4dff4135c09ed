/*
 * Server connection states with fixed values 0 to 4, each carrying a Description key.
 */
using System.ComponentModel;

namespace Configurator.TabServers.ListServers
{
    public enum ServerOnOffStatus
    {
        /// <summary>
        /// On aliases this value, so both names equal 0, and turning 0 back into a name may give
        /// either one.
        /// </summary>
        [Description("ConfigStorage.States.Connect")] Connect = 0,
        [Description("ConfigStorage.States.Disconnect2")] Disconnect = 1,
        [Description("ConfigStorage.States.IncorrectConfig")] IncorrectConfig = 2,
        [Description("ConfigStorage.States.LicenceError")] LicenceError = 3,
        [Description("ConfigStorage.States.ArchiveFilesCorrupted")] ArchiveFilesCorrupted = 4,
        /// <summary>The name under which the servers list reads Connect.</summary>
        On = Connect
    }
}
