/*
 * Runs a fixed set of change providers, one per settings area, against the same pair of
 * configurations and joins their results into one list, in the order the providers are listed in
 * the constructor.
 */
namespace Configurator.MainMenu.SettingsChange
{
	using Gardalor.Config;
	using Configurator.TabCameras.TabAnalyze;
	using System;
	using System.Collections.Generic;

	internal class ConfigChangesDistributor
	{
		private readonly List<IModificationsProvider> _changesDistributors;

		public ConfigChangesDistributor(IAnalystMapProvider analystMapProvider)
		{
			_changesDistributors = new List<IModificationsProvider>
			{
				new BotServiceSettingsModificationsProvider(),
				new ChannelModificationsProvider(),
				new BindingModificationsProvider(),
				new PluginModificationsProvider(analystMapProvider),
				new MonitoringModificationsProvider(),
				new ServersModificationsProvider(),
				new UsersModificationsProvider(),
				new GroupsModificationsProvider(),
				new PlansModificationsProvider(),
				new SecMapsModificationsProvider(),
				new SecMapsSwitchersModificationsProvider(),
				new ArchiveMarksModificationsProvider(),
				new ScheduledTasksAndEventsModificationProvider()
			};
		}

		public List<ModificationInfo> GetItemsOfChanges(CommonConfig currentConfig, CommonConfig initialConfig)
		{
			List<ModificationInfo> modifications = new List<ModificationInfo>();
			foreach (IModificationsProvider changesDistributor in _changesDistributors)
			{
				// AddRange sits inside the try, so an exception raised while a provider computes
				// or enumerates its results is caught too. The exception is logged with the
				// provider appended to the message, only that provider's entries are dropped, and
				// the loop goes on with the next one.
				try
				{
					IEnumerable<ModificationInfo> changesItems = changesDistributor.GetModifications(currentConfig, initialConfig);
					modifications.AddRange(changesItems);
				}
				catch (Exception exception)
				{
					global::ExceptionHandler.LogException(exception, "Ошибка при попытке получить изменения конфигурации: " + changesDistributor);
				}
			}
			return modifications;
		}
	}
}
