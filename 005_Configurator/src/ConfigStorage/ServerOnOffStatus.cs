/*
 * Lists a server's on/off and fault states, each tagged with a Description attribute that holds a
 * dotted key string.
 */
using System.ComponentModel;

namespace Configurator.ConfigStorage
{
	public enum ServerOnOffStatus
	{
		[Description("ConfigStorage.States.Connect")]
        Connect,
        /// <summary>
        /// This key ends in Disconnect2, unlike ServerStorageStatus.Disconnect.
        /// </summary>
        [Description("ConfigStorage.States.Disconnect2")]
		Disconnect,
        [Description("ConfigStorage.States.IncorrectConfig")]
		IncorrectConfig,
        [Description("ConfigStorage.States.LicenceError")]
		LicenceError,
		[Description("ConfigStorage.States.ArchiveFilesCorrupted")]
		ArchiveFilesCorrupted	
	}
}
