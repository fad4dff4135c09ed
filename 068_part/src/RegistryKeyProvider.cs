/// <summary>
/// Сервис для операций с реестром.
/// </summary>
public class RegistryKeyProvider : IRegistryKeyProvider, Gardalor.IService
{
	public string RegistryKeyPath()
	{
		// A relative key path with no hive, so callers choose the root. Backslashes are C#
		// escapes.
		return "SOFTWARE\\MelneDor\\MelneDorClientUpdate_Ultra";
	}
}
