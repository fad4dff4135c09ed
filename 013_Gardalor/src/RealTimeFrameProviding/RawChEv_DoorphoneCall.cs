/*
 * Raw channel event for a doorphone call. Unlike the end-of-call event, its SaveMode is Basic and
 * it carries GUI, database and logging attributes.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [EventAddToClientLogByDefault]
    [EventGenerationFrequency(EventGenerationFrequencyMode.Low)]
    [Guid("B85E15A3-0B6D-479F-938C-9CDBAE4DD3C4")]
    [EventLocalizedNameGUI("LormeNex.DoorphoneCall")]
    [EventDatabaseName("doorphonecall")]
    public class RawChEv_DoorphoneCall : RawChannelEvent
    {
        public override EventArchiveSaveMode SaveMode { get { return EventArchiveSaveMode.Basic; } }
    }
}
