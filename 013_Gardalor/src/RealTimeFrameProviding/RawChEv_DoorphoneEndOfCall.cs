/*
 * Raw channel event for the end of a doorphone call; its SaveMode is None.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [Guid("A5661F49-802A-4C4C-9931-B9D8346A3618")]
    public class RawChEv_DoorphoneEndOfCall : RawChannelEvent
    {
        public override EventArchiveSaveMode SaveMode { get { return EventArchiveSaveMode.None; } }
    }
}
