/*
 * Pairs a channel description with its host's description, and merges the plugin manager's analyst
 * and client plugin tables into one result in which a client plugin replaces an analyst plugin
 * that has the same GUID.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;

namespace Configurator.TabCameras.TabAnalyze
{
    public class HostChannelInfo : IChannelSettings
	{
        public IChannelDescription ChannelSettings { get; }
        public ISecObjectDescription HostSettings { get; }

		public HostChannelInfo(IChannelDescription chSettings, ISecObjectDescription hSettings)
		{
			ChannelSettings = chSettings;
			HostSettings = hSettings;
		}
	}

	class AnalystMapProvider : IAnalystMapProvider
	{
		/// <summary>
		/// Example: analyst plugins A and B, and client plugins B' (same GUID as B) and C, give A,
		/// B', C, with surviving analyst entries first.
		/// </summary>
		public System.Collections.Generic.List<PluginDefinition> GetAllPluginDefinitions()
		{
			var result = new System.Collections.Generic.List<PluginDefinition>();
			foreach (var map in PluginManager.Instance.AvailableAnalystPlugins.Values)
			{
				if (!PluginManager.Instance.AvailableClientPlugins.ContainsKey(map.PluginDescription.GUID))
					result.Add(map);
			}

			foreach (var map in PluginManager.Instance.AvailableClientPlugins.Values)
			{
				result.Add(map);
			}

			return result;
		}

		public System.Collections.Generic.Dictionary<System.Guid, PluginDefinition> GetIdPluginDefinitionDictionary()
		{
			var result = new System.Collections.Generic.Dictionary<System.Guid, PluginDefinition>(PluginManager.Instance.AvailableAnalystPlugins);
			foreach (var idPluginMapDefinition in PluginManager.Instance.AvailableClientPlugins)
			{
				// Assigning through the indexer overwrites the analyst entry for a shared key,
				// where Add would throw.
				result[idPluginMapDefinition.Key] = idPluginMapDefinition.Value;
			}
			return result;
		}
	}
}
