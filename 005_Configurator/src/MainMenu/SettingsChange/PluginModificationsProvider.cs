/*
 * Reports plugins whose stored settings bytes differ between the two configurations, one Changed
 * entry each under the Plugins category, titled from the analyst map's plugin definitions.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using Gardalor.Util;
	using Configurator.TabCameras.TabAnalyze;
	using System;
	using System.Collections.Generic;

	internal class PluginModificationsProvider : IModificationsProvider
	{
		private readonly IAnalystMapProvider _analystMapProvider;

		private CommonConfig _currentConfig;

		private CommonConfig _initialConfig;

		public PluginModificationsProvider(IAnalystMapProvider analystMapProvider)
		{
			_analystMapProvider = analystMapProvider;
		}

		public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			_currentConfig = currentConfig;
			_initialConfig = initialConfig;
			return GetChangedModifications();
		}

		private List<ModificationInfo> GetChangedModifications()
		{
			Dictionary<Guid, byte[]> curPluginSettings = _currentConfig.PluginSettings;
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			foreach (KeyValuePair<Guid, byte[]> item in curPluginSettings)
			{
				Guid pluginId = item.Key;
				// Only plugin Ids present in both configurations are compared, and a null settings
				// array on either side is skipped, so plugins that were added or removed produce
				// no entry.
				if (_initialConfig.PluginSettings.ContainsKey(pluginId))
				{
					byte[] initialPluginConfig = _initialConfig.PluginSettings[pluginId];
					if (initialPluginConfig != null && item.Value != null && !EqualityHelper.AreObjectsTheSame(item.Value, initialPluginConfig))
					{
						ModificationInfo modificationInfo = GetModificationInfo(pluginId);
						modifications.Add(modificationInfo);
					}
				}
			}
			return modifications;
		}

		private ModificationInfo GetModificationInfo(Guid pluginId)
		{
			// The indexer throws when the plugin Id has no definition. Because the list is built
			// eagerly, the exception leaves GetModifications, and ConfigChangesDistributor logs it
			// and drops this provider's entries.
			string pluginName = _analystMapProvider.GetIdPluginDefinitionDictionary()[pluginId].Title;
			return new ModificationInfo(SettingsCategory.Plugins, ConfigStages.DeviceSegments, ModificationType.Changed, pluginId, pluginName);
		}
	}
}
