/*
 * Static slots for the application info and the plugin host that any code can set and read.
 */
using Gardalor;

public static class PluginContext
{
	public static IPluginAppInfo AppInfo;

	private static IPluginHost _host;

	public static IPluginHost Host
	{
		get { return _host; }
		set { _host = value; }
	}
}
