using Gardalor;

/// <summary>
/// Static holder of the plug-ins' configuration reader, set by the heat-map report's presentation when it is made.
/// </summary>
public static class PluginConfigStore
{
	public static IPluginsConfigReader ConfigReader { get; set; }
}
