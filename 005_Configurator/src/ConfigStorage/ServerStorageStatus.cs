/*
 * Lists server storage states, each tagged with a Description attribute that holds a dotted key
 * string.
 */
using System.ComponentModel;

namespace Configurator.ConfigStorage
{
	public enum ServerStorageStatus
	{
		/// <summary>
		/// Shares its key with ServerOnOffStatus.Connect.
		/// </summary>
		[Description("ConfigStorage.States.Connect")]
        Connect,
        [Description("ConfigStorage.States.Disconnect")]
		Disconnect,
        [Description("ConfigStorage.States.Main")]
		Main,
        [Description("ConfigStorage.States.NeedUpdate")]
        NeedUpdate,
	}
}
