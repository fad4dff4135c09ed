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
        Remote,

        /// <summary>The names under which the configurator describes the camera's own stream ports (RTSP, HTTP), checked on the camera.</summary>
        Stream = Remote,
        MediaStream = Remote
    }
}
