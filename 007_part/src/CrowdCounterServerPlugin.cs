using System;
using System.Runtime.InteropServices;
using Gardalor;

/// <summary>
/// The crowd counter's server half: registers its analyst with the server's plug-in host.
/// </summary>
[Guid("7C3E0F5A-21B8-4D67-9E0C-4A1F8B2D6E73")]
public sealed class CrowdCounterServerPlugin : IPlugin
{
	public Guid Id => new Guid("7C3E0F5A-21B8-4D67-9E0C-4A1F8B2D6E73");
	public string Name => "CrowdCounter.Server";
	public string Manufacturer => "Example Vendor Co.";

	public void Initialize(IPluginHost host)
	{
		host.RegisterAnalyst(typeof(CrowdCounterPlugin));
	}
}
