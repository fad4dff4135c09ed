/*
 * Raw channel event for switching to unicast, identified by a fixed Guid; its SaveMode is None.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
	[Serializable]
	[Guid("72A2B085-46A5-488D-A3C4-0D5D3056B9D6")]
	public class RawChEv_SwitchToUnicast : RawChannelEvent
	{
		public override EventArchiveSaveMode SaveMode { get { return EventArchiveSaveMode.None; } }
	}
}
