namespace Gardalor.IpDevices.Events
{    
    /// <summary>
    /// Base class for device event which depends on the stream type.
    /// </summary>
    public abstract class StreamTypeRelatedDeviceEvent : IpDeviceEvent
    {
        /// <summary>
        /// Contains mask of the stream types.
        /// </summary>
        /// <see cref="ChannelStreamTypes"/> 
        public ChannelStreamTypes StreamTypesMask;        
    }
}
