/*
 * Basic-table channel event whose only saveable field is an event type Guid. It always reports the
 * Basic save mode, and it is tagged for the event database named basic.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [EventGenerationFrequency(EventGenerationFrequencyMode.Middle)]
    [Guid("00000000-0000-0000-0000-000000000010")]
    [EventDatabaseName("basic")]
    public class RawArchive_BasicTableEvent : RawChannelEvent
    {
        [EventFieldSaveable(0, false)]
        [EventFieldLocalizedNameGUI("LormeNex.BasicTableId")]
        public Guid EventType;

        public override EventArchiveSaveMode SaveMode
        {
            get
            {
                return EventArchiveSaveMode.Basic;
            }
        }
    }
}
