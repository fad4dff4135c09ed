/*
 * Event arguments carrying one device-information object, fixed at construction.
 */
using System;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
	public class PresentDeviceArgs : EventArgs
	{

		public CallevelGorizontDevInfo McDevInfo { get; private set; }
		public PresentDeviceArgs(CallevelGorizontDevInfo mcDevInfoParam)
		{
			McDevInfo = mcDevInfoParam;
		}
	}
}
