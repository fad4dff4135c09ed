using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Gardalor;
using Gardalor.Util;
using Gardalor.Upnp.Interfaces;

/// <summary>
/// Hosts one NetworkListener per unicast address reported by the interfaces provider, all sharing
/// one cancellation source so Dispose stops them together.
/// </summary>
internal sealed class MulticastListenerHost : IDisposable
{
	private readonly int _port;
	private readonly string _description;
	private bool _started;
	private readonly List<NetworkListener> _listeners = new List<NetworkListener>();
	private readonly CancellationTokenSource _cancellationSource = CreateCancellationSource();

	private readonly IMulticastNetworkInterfacesProvider _multicastNetworkInterfacesProvider = CreateInterfacesProvider();

	private MulticastListenerHost(int port, string description)
	{
		_port = port;
		_description = description;
	}

	/// <summary>
	/// The only way to build a host; it is started before being returned, so callers never see an
	/// unstarted instance.
	/// </summary>
	public static MulticastListenerHost Create(int port, string description)
	{
		MulticastListenerHost host = new MulticastListenerHost(port, description);
		host.Start();
		return host;
	}

	public void Dispose()
	{
		// Cancel first so listeners observing the token stop before they are disposed.
		CancelSource(_cancellationSource);
		// Iterates a copy, so disposal cannot disturb enumeration of the live list.
		foreach (NetworkListener listener in new List<NetworkListener>(_listeners))
		{
			listener.Dispose();
		}
		_listeners.Clear();
	}

	private void Start()
	{
		// Start may run once per instance; a second call throws instead of adding duplicate
		// listeners.
		if (_started)
		{
			throw CreateInvalidOperation(Module.y<string>(214942048u));
		}
		_started = true;
		using (IEnumerator<IPAddress> enumerator = GetUnicastAddresses(_multicastNetworkInterfacesProvider).GetEnumerator())
		{
			while (AdvanceEnumerator(enumerator))
			{
				IPAddress address = enumerator.Current;
				AddListener(ToText(address));
			}
		}
	}

	/// <summary>
	/// Failure on one address is logged and swallowed, so the remaining addresses still get
	/// listeners.
	/// </summary>
	private void AddListener(string address)
	{
		int listenPort = 0;
		try
		{
			// When no free port is found, the address is skipped and only logged; no listener is
			// added.
			if (!TryReadPort(ref listenPort))
			{
				LogInfo(GetLogger(), FormatMessage(Module.u<string>(2935935394u), address));
			}
			else
			{
				// listenPort is the free port just found, while _port is the port given at
				// creation.
				NetworkListener listener = NetworkListener.Create(address, listenPort, _port, _description, GetCancellationToken(_cancellationSource));
				_listeners.Add(listener);
			}
		}
		catch (Exception ex)
		{
			LogException(GetLogger(), ex, Module.u<string>(232126023u));
		}
	}

	internal static CancellationTokenSource CreateCancellationSource()
	{
		return new CancellationTokenSource();
	}

	internal static MulticastNetworkInterfacesProvider CreateInterfacesProvider()
	{
		return new MulticastNetworkInterfacesProvider();
	}

	internal static void CancelSource(CancellationTokenSource source)
	{
		source.Cancel();
	}

	internal static InvalidOperationException CreateInvalidOperation(string message)
	{
		return new InvalidOperationException(message);
	}

	internal static IReadOnlyCollection<IPAddress> GetUnicastAddresses(IMulticastNetworkInterfacesProvider provider)
	{
		return provider.GetAvailableUnicastAddresses();
	}

	internal static string ToText(object value)
	{
		return value.ToString();
	}

	internal static bool AdvanceEnumerator(System.Collections.IEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	internal static void DisposeResource(IDisposable resource)
	{
		resource.Dispose();
	}

	internal static bool TryReadPort(ref int port)
	{
		return PortValidator.TryGetFreePort(ref port);
	}

	internal static IMcLogger GetLogger()
	{
		return LoggerProvider.GetLogger();
	}

	internal static string FormatMessage(string format, object arg)
	{
		return string.Format(format, arg);
	}

	internal static void LogInfo(IMcLogger logger, string message)
	{
		logger.LogInfo(message);
	}

	internal static CancellationToken GetCancellationToken(CancellationTokenSource source)
	{
		return source.Token;
	}

	internal static void LogException(IMcLogger logger, Exception exception, string message)
	{
		logger.LogInfoException(exception, message);
	}
}
