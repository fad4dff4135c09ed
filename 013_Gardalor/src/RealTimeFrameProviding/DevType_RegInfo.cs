/*
 * Registration record for a device type: identifying GUIDs and names, supported resolutions,
 * discovery and capability data, and delegate fields through which per-type services are obtained.
 * Only AvailableResolutions has an initializer, an empty list. The other fields keep their
 * defaults until the registering code sets them.
 */
using Gardalor.Config;

namespace Gardalor.RealTimeFrameProviding;

public class DevType_RegInfo
{
    public Guid DeviceTypeGuid;
    public Guid[] DeviceAlternativeGuids;

    public string DevTypeBrandName;

    public string DevTypeModelName;
    public List<Gardalor.Config.VideoResolutions> AvailableResolutions = new List<VideoResolutions>();

    public CamDiscoveryInfo DiscoveryInfo;
    public DevType_Capabilities Capabilities;
    public PanoramicMode[] AdditionalPanoramicModes;

    public SetDeviceParametersDelegate SetDeviceParameters;
    public GetCameraServiceDelegate GetCameraService;
    public GetAFRDelegate GetAFR;
    public GetAdditionalCapabilitiesDelegate GetAdditionalCapabilities;
    public Dictionary<DefaultNetworkPort, int> DefaultPorts;

    public OutputSound.OutputSoundCodec SupportedOutputSoundCodec;
    public GetOutputSoundCodec GetOutputSoundCodec;
    public GetDeviceFinderDelegate GetDeviceFinder;
}
