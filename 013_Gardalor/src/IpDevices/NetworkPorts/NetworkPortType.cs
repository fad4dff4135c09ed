namespace Gardalor.IpDevices.NetworkPorts
{
    /// <summary>
    /// Says whether a port was found locally or received from the VMS.
    /// </summary>
    public enum NetworkPortType
    {
        /// <summary>
        /// Network port was been discovered by IP.
        /// </summary>
        Local,

        /// <summary>
        /// Network port was recieved from VMS
        /// </summary>
        Remote
    }
}
