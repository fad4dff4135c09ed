/*
 * Plugin entry point for the host: it exposes a fixed identity and registers PeopleCountingAnalyst
 * as its analyst.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

[Guid("958F2D97-5AC8-4890-A4A1-96E4D1D33A22")]
internal sealed class PerseePlugin : IPlugin {
	/// <summary>
	/// Matches the class's Guid attribute.
	/// </summary>
	public Guid Id => new Guid("958F2D97-5AC8-4890-A4A1-96E4D1D33A22");
	public string Name => "PeopleCounting3DPersee.Server";
	public string Manufacturer => "Example Vision Works";

	public void Initialize(IPluginHost host) {
		host.RegisterAnalyst(typeof(PeopleCountingAnalyst));
	}
}
