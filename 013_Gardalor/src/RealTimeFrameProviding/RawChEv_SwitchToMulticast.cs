/*
 * Raw channel event for switching to multicast, identified by a fixed Guid; its SaveMode is None.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
	[Serializable]
	[Guid("29EB1F69-EE47-465A-A8E4-0BD9D9A846C8")]
	public class RawChEv_SwitchToMulticast : RawChannelEvent
	{
		public override EventArchiveSaveMode SaveMode { get { return EventArchiveSaveMode.None; } }
	}
}
