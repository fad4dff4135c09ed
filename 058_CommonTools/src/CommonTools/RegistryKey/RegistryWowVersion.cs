/*
 * Registry version choice; X32 is the zero value and so the default.
 */
namespace CommonTools.RegistryKey
{
	public enum RegistryWowVersion
	{
		X32,
		X6432
	}
}
