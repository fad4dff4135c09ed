using System;
using Gardalor.Config;
using Gardalor.IpDevices.PTZ;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>The PTZ capabilities of a channel's camera, the answer to a GetCapabilitiesPtzCommand.</summary>
    [Serializable]
    public class PtzCapabilitiesEvent : RawEvent
    {
        public PtzCapabilitiesEvent(PtzCapabilities capabilities)
        {
            Capabilities = capabilities;
        }

        public PtzCapabilities Capabilities { get; private set; }
    }

    /// <summary>The names of the camera's presets, the answer to a PresetsQueryPtzCommand.</summary>
    [Serializable]
    public class PtzPresetRefreshEvent : RawEvent
    {
        public PtzPresetRefreshEvent(string[] presetsNames)
        {
            PresetsNames = presetsNames;
        }

        public string[] PresetsNames { get; private set; }
    }

    /// <summary>The PTZ priority level that holds the camera now, the answer to a PriorityLevelQueryPtzCommand.</summary>
    [Serializable]
    public class PtzPriorityLevelStateEvent : RawEvent
    {
        public PtzPriorityLevelStateEvent(PtzPriorityLevel priorityLevel)
        {
            PriorityLevel = priorityLevel;
        }

        public PtzPriorityLevel PriorityLevel { get; private set; }
    }
}
