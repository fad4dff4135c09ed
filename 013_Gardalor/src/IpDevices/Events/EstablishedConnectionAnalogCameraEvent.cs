/*
 * Shaped like DisconnectingAnalogCameraEvent: a public channel number and no stream types mask.
 */
namespace Gardalor.IpDevices.Events
{
    public class EstablishedConnectionAnalogCameraEvent : IpDeviceEvent
    {
        public int ChannelNum;

        public EstablishedConnectionAnalogCameraEvent(int channelNumber)
        {
            ChannelNum = channelNumber;
        }
    }
}
