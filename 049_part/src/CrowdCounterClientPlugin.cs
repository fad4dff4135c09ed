using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;
using CrowdCounter.Client;

/// <summary>
/// The crowd counter's client half: its overlay over the live video of channels that run the crowd counter's analyst.
/// </summary>
[Guid("1D6F4A92-7E3B-4C05-B8A1-5F2C9E7D3B64")]
public sealed class CrowdCounterClientPlugin : IPlugin
{
	private static readonly Guid AnalystId = new Guid("65051ABD-6493-4078-A187-628A1E04FCEF");

	public Guid Id => new Guid("1D6F4A92-7E3B-4C05-B8A1-5F2C9E7D3B64");
	public string Name => "CrowdCounter.Client";
	public string Manufacturer => "Example Vendor Co.";

	public void Initialize(IPluginHost host)
	{
		AppInfo.Attach(host.GetAppInfo());
		host.RegisterRTVisualizer(typeof(CrowdCounterVisualizer), new List<Guid> { AnalystId });
	}
}
