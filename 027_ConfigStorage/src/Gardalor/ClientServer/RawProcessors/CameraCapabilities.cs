/*
 * Serializable pair of a camera's PTZ capabilities and main-stream resolution, sent back as one
 * response body.
 */
using System;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.Util;

namespace Gardalor.ClientServer.RawProcessors
{
	[Serializable]
	public class CameraCapabilities
	{
		public PtzCapabilities PtzCapabilities;

		public Resolution Resolution;
	}
}
