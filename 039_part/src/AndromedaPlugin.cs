/// <summary>
/// Gives the Gardalor host a fixed plugin identity and, when initialized, registers the Andromeda
/// external action type with it.
/// </summary>
[Gardalor.PluginGUIName("AndromedaPlugin"), Gardalor.PluginHasSettings]
public class AndromedaPlugin : Gardalor.IPlugin
{
	public System.Guid Id
	{
		get
		{
			// Builds a new Guid on each read, but its value never changes.
			return new System.Guid("11054817-12A5-4B00-BA53-2D5B17D0A09E");
		}
	}
	public string Name
	{
		get
		{
			return "AndromedaPlugin";
		}
	}
	public string Manufacturer
	{
		get
		{
			return "LTVGORIZONT SDK";
		}
	}
	public void Initialize(Gardalor.IPluginHost host)
	{
		host.RegisterExternalAction(typeof(Andromeda.AndromedaExternalAction));
	}
}
