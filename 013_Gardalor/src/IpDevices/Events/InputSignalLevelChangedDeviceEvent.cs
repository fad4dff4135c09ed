namespace Gardalor.IpDevices.Events
{
	/// <summary>
	/// The event is used to notice parallel devices about level changes in configured input ports
    /// <item>If the level is low (0) the PortValue is FALSE</item>
    /// <item>
    /// If the level is high (1) the PortValue is TRUE
    /// </item>
	/// </summary>
    public class InputSignalLevelChangedDeviceEvent : IpDeviceEvent
    {

        #region Constructors

        public InputSignalLevelChangedDeviceEvent(int id, int value)
        {
            PortId = id;
            // Any nonzero level, not just 1, maps to true.
            PortValue = (value == 0) ? false : true;
        }

        #endregion

        #region fields

        public int PortId;
        public bool PortValue;

        #endregion

    }
}
