/*
 * Carries a channel number. It derives directly from IpDeviceEvent, so it has no stream types
 * mask.
 */
namespace Gardalor.IpDevices.Events
{
    public class DisconnectingAnalogCameraEvent : IpDeviceEvent
    {
        public int ChannelNum;

        public DisconnectingAnalogCameraEvent(int channelNumber)
        {
            ChannelNum = channelNumber;
        }
    }
}
