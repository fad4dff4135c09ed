/*
 * Adapters that give the network-ports setup its view of servers and channels. SecServerProvider
 * exposes a server's identity and license limits, the factory builds a port checker from a
 * channel's address, and the descriptions provider lists a channel's external ports. The
 * provider's change event fires only when RaisePortsDescriptionsChanged is called.
 */
using Gardalor.Config;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using System;
using System.Collections.Generic;
using Gardalor.Util;
using Gardalor.IpDevices.NetworkPorts;
using System.Net.Sockets;
using Gardalor.RealTimeFrameProviding;

namespace Configurator.Common
{
	internal class SecServerProvider : ISecServerProvider
	{
		private readonly SecServer _secServer;

		public SecServerProvider(SecServer secServer)
		{
			_secServer = secServer;
		}

		public Guid Id => _secServer.Id;

		public string Name => _secServer.Name;

		public bool IsReplication => _secServer.IsReplicationServer;

		/// <summary>
		/// A server without license parameters reports zero channels instead of failing;
		/// registrator channels below follow the same rule.
		/// </summary>
		public int GetMaxChannelsCount()
		{
			if (_secServer.LicParams == null)
				return 0;

			return _secServer.LicParams.MaxCameras;
		}

		public int GetMaxRegistratorChannelsCount()
		{
			if (_secServer.LicParams == null)
				return 0;

			return _secServer.LicParams.RegistratorChannels;
		}
	}

	internal class NetworkPortAvailabilityCheckerFactory : INetworkPortAvailabilityCheckerFactory
	{
		public INetworkPortAvailabilityChecker Create(SecChannel chDef)
		{
			// Only the IP part of the channel address and the channel's IPv6 flag reach the
			// checker.
			return new NetworkPortAvailableChecker(chDef.AddressPoint.GetAddrPointPart(AddrPointPart.Ip, chDef.AddressPoint), chDef.IsIpv6Enabled);
		}
	}

	internal class NetworkPortsDescriptionsProvider : INetworkPortsDescriptionsProvider
	{
		public event Action PortsDescriptionsChanged;
		public void RaisePortsDescriptionsChanged()
		{
			PortsDescriptionsChanged?.Invoke();
		}

		public IEnumerable<NetworkPortDescription> GetPortsDescriptions(SecChannel chDef,
			bool addHttpPortDescription)
		{
			var networkPortDescriptions = new List<NetworkPortDescription>();

			// A null channel yields an empty list.
			if (chDef == null)
			{
				return networkPortDescriptions;
			}

			var currentPortsInfos = chDef.ExternalNetworkPorts;

			try
			{
				// A device type missing from GoodNames raises KeyNotFoundException, which returns
				// an empty list and also skips the RTSP and HTTP entries below; no other exception
				// type is caught.
				var networkPortDescriptors = DeviceHelper.GoodNames[chDef.DevTypeId].ExternalNetworkPortDescriptors;
				if (networkPortDescriptors != null)
					foreach (var portDescriptor in networkPortDescriptors)
					{
						// Each descriptor is paired with the channel's stored port info when one
						// exists for its key, and is added without it otherwise.
						if (currentPortsInfos.ContainsKey(portDescriptor.PortKey))
						{
							networkPortDescriptions.Add(new NetworkPortDescription(portDescriptor,
								currentPortsInfos[portDescriptor.PortKey]));
						}
						else
						{
							networkPortDescriptions.Add(new NetworkPortDescription(portDescriptor));
						}
					}
			}
			catch (KeyNotFoundException)
			{
				return networkPortDescriptions;
			}

			if (chDef.DevTypeId == DeviceHelper.RtpDeviceGuid)
			{
				// RTP devices get a fixed RTSP entry whose port is parsed from the address, with
				// 554 passed as the second argument. It is flagged only when the port differs:
				// 8554 gives true, 554 gives false.
				var port = int.Parse(chDef.AddressPoint.GetAddrPointPart(AddrPointPart.Port,
					554.ToString()));

				var portDescriptor = new ExternalNetworkPortDescriptor(554, 554,
					"RtspPortName", "RtspPortComment", NetworkPortType.Stream, ProtocolType.Tcp);

				var portInfo = new ExternalNetworkPortInfo(port, port != 554);
				var networkPortDescription = new NetworkPortDescription(portDescriptor, portInfo);
				networkPortDescriptions.Add(networkPortDescription);
			}

			// The HTTP entry follows the same rule around port 80 and is never added for RTP
			// devices.
			if (addHttpPortDescription && chDef.DevTypeId != DeviceHelper.RtpDeviceGuid)
			{
				var port = int.Parse(chDef.AddressPoint.GetAddrPointPart(AddrPointPart.Port,
				80.ToString()));

				var portDescriptor = new ExternalNetworkPortDescriptor(80, 80,
					"HttpPortName", "HttpPortComment", NetworkPortType.Stream, ProtocolType.Tcp);

				var portInfo = new ExternalNetworkPortInfo(port, port != 80);
				var networkPortDescription = new NetworkPortDescription(portDescriptor, portInfo);
				networkPortDescriptions.Add(networkPortDescription);
			}

			return networkPortDescriptions;
		}
	}
}
