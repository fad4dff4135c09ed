/*
 * Registry key location choice; Default is the zero value, so unset fields hold it.
 */
namespace CommonTools.RegistryKey
{
	public enum RegistryKeyLocation
	{
		Default,
		Hkcu,
		Hklm
	}
}
