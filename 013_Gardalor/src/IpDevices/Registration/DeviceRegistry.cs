using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.IpDevices.Registration
{
    /// <summary>
    /// The registered device types (what the drivers register): each type by its id, its media streams by type
    /// and stream format, and the panoramic modes of the types that have them. DevTypes and DevTypeReferences
    /// are one dictionary under the two names its readers use.
    /// </summary>
    public partial class DeviceRegistry
    {
        public DeviceRegistry()
        {
            DevTypes = new Dictionary<Guid, DevType_RegInfo>();
            RtfrReferences = new Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>>();
            PanoramicModes = new Dictionary<Guid, PanoramicMode[]>();
            EventDescriptions = new Dictionary<Guid, EventDescription>();
        }

        /// <summary>The registered event types, by event id.</summary>
        public Dictionary<Guid, EventDescription> EventDescriptions { get; private set; }

        public Dictionary<Guid, DevType_RegInfo> DevTypes { get; private set; }

        public Dictionary<Guid, DevType_RegInfo> DevTypeReferences
        {
            get { return DevTypes; }
        }

        public Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>> RtfrReferences { get; private set; }

        public Dictionary<Guid, PanoramicMode[]> PanoramicModes { get; private set; }

        /// <summary>The resolutions of each registered device type that lists any (its AvailableResolutions), by type id.</summary>
        public Dictionary<Guid, List<Gardalor.IpDevices.Util.Resolution>> AllResolutionsForModels
        {
            get
            {
                var result = new Dictionary<Guid, List<Gardalor.IpDevices.Util.Resolution>>();
                foreach (var pair in DevTypes)
                {
                    if (pair.Value != null && pair.Value.AvailableResolutions != null && pair.Value.AvailableResolutions.Count > 0)
                        result[pair.Key] = pair.Value.AvailableResolutions;
                }
                return result;
            }
        }
    }
}
