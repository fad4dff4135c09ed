/*
 * Raw channel event carrying digital output capabilities, which are set once in the constructor;
 * its SaveMode is None.
 */
using System;

namespace Gardalor.RealTimeFrameProviding
{
	[Serializable]
    public class RawChEv_DigitalOutputsCapabilities : RawChannelEvent
    {
        public readonly IOCapabilities Capabilities;

        public RawChEv_DigitalOutputsCapabilities(IOCapabilities caps)
        {
            Capabilities = caps;
		}

        public override EventArchiveSaveMode SaveMode { get { return EventArchiveSaveMode.None; } }
    }
}
