using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Gardalor.ClientServer;

namespace Configurator.TabServers.OneServerInfo
{
	/// <summary>
	/// The addresses of the server machine's network adapters that the server's address may be set to: each once,
	/// IPv4 first (in numeric order), then IPv6 in brackets, as a server URL takes them.
	/// </summary>
	internal static class NetworkAdapterAddressProcessor
	{
		public static IReadOnlyCollection<string> GetSortedAddresses(IEnumerable<NetworkAdapterInfo> networkAdapters)
		{
			if (networkAdapters == null)
				return null;
			var addresses = networkAdapters.Where(a => a?.IpAddresses != null).SelectMany(a => a.IpAddresses)
				.Select(a => IPAddress.TryParse(a, out var ip) ? ip : null).Where(ip => ip != null).Distinct().ToList();
			var v4 = addresses.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)
				.OrderBy(ip => ip.GetAddressBytes(), Comparer<byte[]>.Create(CompareBytes)).Select(ip => ip.ToString());
			var v6 = addresses.Where(ip => ip.AddressFamily == AddressFamily.InterNetworkV6).Select(ip => "[" + ip + "]");
			return v4.Concat(v6).ToList();
		}

		private static int CompareBytes(byte[] x, byte[] y)
		{
			for (int i = 0; i < x.Length; i++)
				if (x[i] != y[i])
					return x[i].CompareTo(y[i]);
			return 0;
		}
	}
}
