using System;
using System.Collections.Generic;
using System.Linq;

namespace Configurator.CamDiscovery.DiscoveryProcessing
{
    /// <summary>The brands and models of the device types that the loaded device plug-ins register (PluginManager).</summary>
    internal class IdGuidReference
    {
        public static readonly IdGuidReference Instance = new IdGuidReference();

        /// <summary>The model name of each device type.</summary>
        public Dictionary<Guid, string> ConfigGuidModelMap
        {
            get { return PluginManager.GetInstance().DeviceTypes.ToDictionary(pair => pair.Key, pair => pair.Value.DevTypeModelName); }
        }

        /// <summary>The device types of each brand.</summary>
        public Dictionary<string, List<Guid>> ConfigGuidBrandMap
        {
            get
            {
                return PluginManager.GetInstance().DeviceTypes.GroupBy(pair => pair.Value.DevTypeBrandName ?? string.Empty)
                    .ToDictionary(group => group.Key, group => group.Select(pair => pair.Key).ToList());
            }
        }
    }
}
