namespace Gardalor.IpDevices.Events
{
    /// <summary>
    /// This event is raised if packet lost into the MPEG4 stream.
    /// </summary>
    public class PacketLostEvent : StreamTypeRelatedDeviceEvent
    {
        /// <summary>
        /// It's RTP payload type
        /// </summary>
        public int PayloadType { get; set; }

        /// <summary>
        /// Number of the last obtained packet
        /// </summary>
        public int PreviousPacketNumber { get; set; }

        /// <summary>
        /// Number of the new obtained packet
        /// </summary>
        public int CurrentPacketNumber { get; set; }
    }
}
