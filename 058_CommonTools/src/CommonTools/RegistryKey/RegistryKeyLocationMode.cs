/*
 * Registry key mode choice; Software is the zero value and so the default.
 */
namespace CommonTools.RegistryKey
{
	public enum RegistryKeyLocationMode
	{
		Software,
		System
	}
}
