using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>Asks the camera for its PTZ capabilities; it answers with a PtzCapabilitiesEvent.</summary>
    public class GetCapabilitiesPtzCommand : RawPtzCommand
    {
    }

    /// <summary>Asks the camera for the names of its presets; it answers with a PtzPresetRefreshEvent.</summary>
    public class PresetsQueryPtzCommand : RawPtzCommand
    {
    }

    /// <summary>Asks which PTZ priority level holds the camera now; it answers with a PtzPriorityLevelStateEvent.</summary>
    public class PriorityLevelQueryPtzCommand : RawPtzCommand
    {
    }
}
