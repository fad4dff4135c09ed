/*
 * Factory signatures that build device-specific objects from connection parameters: extra
 * capabilities, a camera service, an output sound codec, a device finder and an archive frame
 * receiver. One further signature applies substream parameters and returns a bool.
 */
using Gardalor.Discovery;

namespace Gardalor.RealTimeFrameProviding
{
    public delegate OnvifDeviceCapabilities GetAdditionalCapabilitiesDelegate(ConnectionParameters parameters);
    public delegate bool SetDeviceParametersDelegate(ConnectionParameters conParameters, SubStreamParameters subParameters);
    public delegate ICameraServiceProvider GetCameraServiceDelegate(ConnectionParameters conParameters, SubStreamParameters[] subParameters);
    public delegate OutputSound.OutputSoundCodec GetOutputSoundCodec(ConnectionParameters parameters);
    public delegate DeviceFinder GetDeviceFinderDelegate();
    public delegate IDeviceArchiveFrameReceiver GetAFRDelegate(ConnectionParameters conParameters, SDCardParameters sdCardParameters);
}
