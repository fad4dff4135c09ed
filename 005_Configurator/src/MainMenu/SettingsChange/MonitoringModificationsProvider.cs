/*
 * Reports at most one entry: a single Changed item in the Monitoring category when
 * EqualityHelper.AreObjectsTheSame finds the two configurations' MonitoringInfo different,
 * otherwise an empty list.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using Gardalor.Util;
	using System;
	using System.Collections.Generic;

	internal class MonitoringModificationsProvider : IModificationsProvider
	{
		private CommonConfig _currentConfig;

		private CommonConfig _initialConfig;

		public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			_currentConfig = currentConfig;
			_initialConfig = initialConfig;
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			if (!MonitoringWasChanged())
			{
				return modifications;
			}
			ModificationInfo modificationInfo = GetModificationInfo();
			modifications.Add(modificationInfo);
			return modifications;
		}

		private bool MonitoringWasChanged()
		{
			MonitoringInfo initialMonitoringInfo = _initialConfig.MonitoringInfo;
			MonitoringInfo monitoringInfo = _currentConfig.MonitoringInfo;
			return !EqualityHelper.AreObjectsTheSame(initialMonitoringInfo, monitoringInfo);
		}

		private static ModificationInfo GetModificationInfo()
		{
			// The entry names no item: it carries Guid.Empty and a null name, as the whole
			// MonitoringInfo block is compared at once.
			return new ModificationInfo(SettingsCategory.Monitoring, ConfigStages.MonitoringInfo, ModificationType.Changed, Guid.Empty, null);
		}
	}
}
