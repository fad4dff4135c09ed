/*
 * Raw channel event carrying a break duration in seconds and a stream type mask; its SaveMode is
 * None.
 */
using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary> Событие нарушения непрерывности подключения канала </summary>
    [Serializable]
    [Guid("EC94AD4B-6DF0-4CD7-B2F7-9B4EFF7E6413")]
    [EventLocalizedNameGUI("LormeNex.ContiniousNoConnectionEvent")]
    [EventGeneratesAlarmByDefault]
    public class RawChEv_ContiniousNoConnection : RawChannelEvent
    {
        [EventFieldSaveable(0, false)]
        [EventFieldNameGUI("Длительность обрыва в секундах")]
        [EventFieldOptions(60*1, true)]
        public int DurationInSeconds;

        /// <summary>
        /// Unlike DurationInSeconds, this field has no saveable or GUI attributes.
        /// </summary>
        public ChannelStreamTypes StreamTypesMask;

        public override EventArchiveSaveMode SaveMode
        {
            get { return EventArchiveSaveMode.None; }
        }
    }
}
