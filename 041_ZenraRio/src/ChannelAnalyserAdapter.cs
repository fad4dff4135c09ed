/*
 * Exposes the two integer arrays of a wrapped ServerHost through explicit IServerLifecycle
 * members; the constructor rejects a null host before storing it.
 */
using System;

internal sealed class ChannelAnalyserAdapter : IChannelAnalyserView, IServerLifecycle
{
	private readonly ServerHost _serverHost;

	/// <summary>
	/// Explicit implementation, so this is reachable only through an IServerLifecycle reference and
	/// simply forwards to the host.
	/// </summary>
	int[] IServerLifecycle.K2Arr1
	{
		get
		{
			return this._serverHost.K2Arr1;
		}
	}

	int[] IServerLifecycle.K2Arr2
	{
		get
		{
			return this._serverHost.K2Arr2;
		}
	}

	public ChannelAnalyserAdapter(ServerHost model, ServiceInstaller serviceInstaller) : base(model, serviceInstaller)
	{
		if (model == null)
		{
			throw ChannelAnalyserAdapter.CreateArgumentNullException(Module.u<string>(2609747279u));
		}
		this._serverHost = model;
	}

	internal static ArgumentNullException CreateArgumentNullException(string paramName)
	{
		return new ArgumentNullException(paramName);
	}
}
