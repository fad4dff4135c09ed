/*
 * Reports security maps added, removed and changed between an initial and a current configuration,
 * in that order, under the SecMaps category and SecMapDetailedEditor stage. Maps are matched by Id
 * with All over the other configuration's list. For a map present in both, IsSecMapModified first
 * compares the checked channels placed at each index, as listed by a ProfilesProvider for each
 * configuration. Only if these agree does it fall back to
 * EqualityHelper.AreObjectsEqualViaReflection on the two map objects.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using Gardalor.Util;
	using Configurator.TabProfiles;
	using Profiles = Configurator.TabProfiles.Profiles;
	using System.Collections.Generic;
	using System.Linq;

	internal class SecMapsModificationsProvider : IModificationsProvider
	{
		private CommonConfig _initialConfig;

		private CommonConfig _currentConfig;

		public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			_currentConfig = currentConfig;
			_initialConfig = initialConfig;
			IEnumerable<ModificationInfo> addedModifications = GetAddedModifications(GetAddedSecMaps());
			IEnumerable<ModificationInfo> removedModifications = GetRemovedModifications(GetRemovedSecMaps());
			IEnumerable<ModificationInfo> changedModifications = GetChangedModifications(GetModifiedSecMaps());
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			modifications.AddRange(addedModifications);
			modifications.AddRange(removedModifications);
			modifications.AddRange(changedModifications);
			return modifications;
		}

		private IEnumerable<SecMap> GetAddedSecMaps()
		{
			return _currentConfig.SecMaps.Where(IsSecMapNotInInitialConfig);
		}

		private IEnumerable<SecMap> GetRemovedSecMaps()
		{
			return _initialConfig.SecMaps.Where(IsSecMapNotInCurrentConfig);
		}

		private IEnumerable<SecMap> GetModifiedSecMaps()
		{
			return _currentConfig.SecMaps.Where(IsSecMapModified);
		}

		private bool IsSecMapNotInInitialConfig(SecMap currentSecMap)
		{
			return _initialConfig.SecMaps.All((SecMap secMap) => secMap.Id != currentSecMap.Id);
		}

		private bool IsSecMapNotInCurrentConfig(SecMap initialSecMap)
		{
			return _currentConfig.SecMaps.All((SecMap secMap) => secMap.Id != initialSecMap.Id);
		}

		private bool IsSecMapModified(SecMap currentSecMap)
		{
			if (IsSecMapNotInInitialConfig(currentSecMap))
			{
				return false;
			}
			SecMap initialSecMap = _initialConfig.SecMaps.First((SecMap secMap) => secMap.Id == currentSecMap.Id);
			// A ProfilesProvider is built for each configuration on every call, so each map
			// present in both configurations costs two providers.
			ProfilesProvider currentProvider = new ProfilesProvider(_currentConfig);
			ProfilesProvider initialProvider = new ProfilesProvider(_initialConfig);
			// Keyed by Index; ToDictionary throws if the provider lists two entries with the same
			// index.
			Dictionary<int, Profiles.IndexToSecChannel> currentConfigChannelsIndexes = currentProvider.GetCheckedSecChannelsWithIndexesBySecMapId(currentSecMap).ToDictionary((Profiles.IndexToSecChannel channel) => channel.Index);
			Dictionary<int, Profiles.IndexToSecChannel> initialConfigChannelsIndexes = initialProvider.GetCheckedSecChannelsWithIndexesBySecMapId(initialSecMap).ToDictionary((Profiles.IndexToSecChannel channel) => channel.Index);
			// Only indexes from the current map are walked: an index that is absent initially, or
			// whose channel Id differs, returns true. Example: current {0→A, 1→B} against initial
			// {0→A, 1→C} returns true at index 1. Current {0→A} against initial {0→A, 1→B} finds
			// nothing here and leaves the answer to the reflection comparison.
			foreach (KeyValuePair<int, Profiles.IndexToSecChannel> item in currentConfigChannelsIndexes)
			{
				if (!initialConfigChannelsIndexes.ContainsKey(item.Key))
				{
					return true;
				}
				Profiles.IndexToSecChannel currentIndex = currentConfigChannelsIndexes[item.Key];
				Profiles.IndexToSecChannel initialIndex = initialConfigChannelsIndexes[item.Key];
				if (currentIndex.Index != initialIndex.Index || currentIndex.SecChannel.Id != initialIndex.SecChannel.Id)
				{
					return true;
				}
			}
			// Reached only when every current index matches, so differences outside the checked
			// channel layout are still decided by comparing the two map objects.
			return !EqualityHelper.AreObjectsEqualViaReflection(initialSecMap, currentSecMap);
		}

		private static IEnumerable<ModificationInfo> GetAddedModifications(IEnumerable<SecMap> addedSecMaps)
		{
			return from secMap in addedSecMaps
				   select GetModificationInfo(secMap, ModificationType.Added);
		}

		private static IEnumerable<ModificationInfo> GetRemovedModifications(IEnumerable<SecMap> removedSecMaps)
		{
			return from secMap in removedSecMaps
				   select GetModificationInfo(secMap, ModificationType.Removed);
		}

		private static IEnumerable<ModificationInfo> GetChangedModifications(IEnumerable<SecMap> modifiedSecMaps)
		{
			return from secMap in modifiedSecMaps
				   select GetModificationInfo(secMap, ModificationType.Changed);
		}

		private static ModificationInfo GetModificationInfo(SecMap secMap, ModificationType modificationType)
		{
			return new ModificationInfo(SettingsCategory.SecMaps, ConfigStages.SecMapDetailedEditor, modificationType, secMap.Id, secMap.Name);
		}
	}
}
