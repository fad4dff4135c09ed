namespace Gardalor.IpDevices.Events
{
    /// <summary>
    /// The event is used to notice parallel devices about level changes in configured output ports
    /// <item>If the level is low (0) the PortValue is FALSE</item>
    /// <item>
    /// If the level is high (1) the PortValue is TRUE
    /// </item>
    /// </summary>
    public class OutputSignalLevelChangedDeviceEvent : IpDeviceEvent
    {
        #region Constructors

        /// <summary>
        /// Takes a bool directly, unlike the input event, which converts from int.
        /// </summary>
        public OutputSignalLevelChangedDeviceEvent(int id, bool value)
        {
            PortId = id;
            PortValue = value;
        }

        #endregion

        #region fields

        public int PortId;
        public bool PortValue;

        #endregion
    }
}
