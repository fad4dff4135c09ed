/*
 * Static helpers for server-list operations. They run a config-changing action behind a wait
 * dialog and reconnect the configurator when it succeeds. They check whether a server still exists
 * in the stored config, confirm and save channel-binding changes before a server is detached, and
 * keep a list of servers with an older version. When the user declines, the checks throw
 * MeaninglessException, which DoActionAndRestartConfiguratorAfterSuccessAsync catches without
 * showing any message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Configurator.Common;
using Configurator.MainMenu;
using Localization.Strings.Configurator;

#pragma warning disable 4014

namespace Configurator.TabServers.ListServers
{
	using ConfigStorage = Localization.Strings.Configurator.ConfigStorage;
	static class ServersOperationHelper
	{
		public static async Task DoActionAndRestartConfiguratorAfterSuccessAsync(Action action, Guid selectedServerId, IUserInteractiveService userInteractiveService,
			IWaitDialog waitDialog, ConfiguratorServerInfo configuratorServerInfo, IConfiguratorSwitch configuratorSwitch)
		{
			// If the user refuses a restart, nothing runs and no dialog is shown.
			if (!userInteractiveService.CanDoOperationRequiringRestart())
				return;

			var operationWasSuccess = false;
			waitDialog.Show(true);

			try
			{
				// The action runs on the thread pool. A null action raises nothing, so it counts
				// as success and still leads to a restart.
				await Task.Run(() => action?.Invoke());
				operationWasSuccess = true;
			}
			catch (ConfigProviderException e)
			{
				userInteractiveService.ShowInfo(e.Message);
			}
			catch (MeaninglessException)
			{
			}
			catch (Exception e)
			{
				userInteractiveService.ShowInfo(e.Message);
			}

			// Every exception is caught above, so the dialog is closed on every path before any
			// restart.
			waitDialog.Close();

			if (operationWasSuccess)
				await RestartConfigurator(selectedServerId, userInteractiveService, configuratorServerInfo, configuratorSwitch);
		}

		public static async Task<ServerState> GetActualServerStateAsync(Guid serverId, IAdvancedConfigProvider configProvider, CommonConfig currentConfig)
		{
			return await Task.Run(() =>
			{
				try
				{
					// A revision in storage that differs from the loaded config means the config
					// was changed elsewhere. That result is returned before the server is even
					// looked up.
					var actualRevId = configProvider.GetStorageConfigInfo().RevId;
					if (actualRevId != currentConfig.RevId)
						return ServerState.ConfigChanged;

					var server = currentConfig.Servers.FirstOrDefault(s => s.Id == serverId);
					return server == null ? ServerState.ServerNotExist : ServerState.Exist;
				}
				catch (ConfigProviderException e)
				{
					Log.Warn(e, "Fail to check, if server exist in current config");
					return ServerState.Unavailable;
				}
				catch (Exception e)
				{
					Log.Warn(e, "Fail to check, if server exist in current config");
					return ServerState.Unavailable;
				}
			});
		}

		public static void CheckChannelBindings(CommonConfig config, IUserInteractiveService userInteractiveService, SecServer detachedServer)
		{
			// Each counter covers one role the server can have in a binding. For example, a server
			// that is main for two channels and reserved for one is reported as (2, 1, 0). With
			// all three counts at zero, no question is asked.
			var mainCount = config.ChannelsBindings.Count(channelBindings => channelBindings.Value.ServerId == detachedServer.Id);
			var reservedCount = config.ChannelsBindings.Count(channelBindings => channelBindings.Value.ReservedServerId == detachedServer.Id);
			var replicatedCount = config.ChannelsBindings.Count(channelBindings => channelBindings.Value.ReplicationServerId == detachedServer.Id);
			var anyChannelBindings = mainCount > 0 || reservedCount > 0 || replicatedCount > 0;
			if (anyChannelBindings)
				if (!userInteractiveService.CanDetachServerWithChannels(mainCount, reservedCount, replicatedCount))
					throw new MeaninglessException();
		}

		public static void CheckChannelsBindingsAndSaveConfigIfNeed(SecServer unbindingServer, IAdvancedConfigProvider configProvider, CommonConfig config, ConfiguratorServerInfo configuratorServerInfo,
			IAdvancedConfigProvider unbindedServerConfigProvider, IUserInteractiveService userInteractiveService)
		{
			var channelBindingsInitial = configuratorServerInfo.InitialChannelBindings;
			var channelBindingsCurrent = new ConfigChannelBindings(config.ChannelsBindings);
			// Bindings unchanged since the configurator loaded mean nothing is saved and no
			// question is asked.
			if (!IsChannelBindingsDifferent(channelBindingsInitial, channelBindingsCurrent))
				return;

			if (!userInteractiveService.CanDetachServerWithUnsavedState())
				throw new MeaninglessException();

			// The revision is read before saving, so the polling below can tell when the detached
			// server has a different revision.
			var configRevId = configProvider.GetSingleServerCommonConfigInfo().RevId;

			var unbindedServerUnavailable = false;
			try
			{
				// This is only a reachability probe; any exception marks the detached server as
				// unavailable.
				unbindedServerConfigProvider.GetSingleServerCommonConfigInfo();
			}
			catch (Exception)
			{
				unbindedServerUnavailable = true;
			}

			if (unbindedServerUnavailable && !userInteractiveService.CanDetachServerWhenDetachedServerUnavailable())
				throw new MeaninglessException();

			try
			{
				configProvider.SaveConfig(config);
			}
			catch (GardalorException e)
			{
				// A failed save is reported and ends the method without an exception, so the
				// caller goes on as if it had succeeded.
				userInteractiveService.ShowInfo(e.Message);
				return;
			}

			if (unbindedServerUnavailable)
				return;

			// This polls up to five times, one second apart, until the detached server reports a
			// revision other than the one recorded before saving. If it never changes, the method
			// returns normally after about five seconds.
			var maxWaitTimes = 5;
			for (var i = 0; i < maxWaitTimes; i++)
			{
				try
				{
					var serverConfigRevIdRev = unbindedServerConfigProvider.GetSingleServerCommonConfigInfo().RevId;
					if (serverConfigRevIdRev != configRevId)
						break;
				}
				catch (Exception)
				{
					// If the server stops answering during polling, the user is asked again
					// whether to go on without it.
					if (!userInteractiveService.CanDetachServerWhenDetachedServerUnavailable())
						throw new MeaninglessException();

					break;
				}

				Thread.Sleep(1000);
			}
		}

		public static void UpdateWrongVersionServersList(ServerInfo serverInfo, SecServer secServer, List<Guid> wrongVersionedServers)
		{
			if (serverInfo != null)
			{
				var curVer = new Version(ApplicationVersionInfo.GetInstance().GetFullVersion());
				var serverVer = new Version(serverInfo.ServerVersion);
				// Only the minor numbers are compared. For example, an application at 3.5 and a
				// server at 3.4 gives 4 < 5, so the server is flagged. The Contains checks keep
				// each id in the list at most once.
				var wrongVer = serverVer.Minor < curVer.Minor;

				if (wrongVer)
				{
					if (!wrongVersionedServers.Contains(secServer.Id))
						wrongVersionedServers.Add(secServer.Id);
				}
				else
				{
					if (wrongVersionedServers.Contains(secServer.Id) && !wrongVer)
						wrongVersionedServers.Remove(secServer.Id);
				}
			}
			else
			{
				// A server with no info is always taken off the list.
				if (wrongVersionedServers.Contains(secServer.Id))
					wrongVersionedServers.Remove(secServer.Id);
			}
		}

		private static async Task RestartConfigurator(Guid changedServerId, IUserInteractiveService userInteractiveService, ConfiguratorServerInfo configuratorServerInfo,
			IConfiguratorSwitch configuratorSwitch)
		{
			// The message and the reconnect flag depend on whether the changed server is the one
			// the configurator is connected to.
			if (changedServerId != configuratorServerInfo.ServerId)
			{
				userInteractiveService.ShowInfo(ConfigStorage.SuccessConfWillBeRestart);
				await configuratorSwitch.ReConnectAsync(configuratorServerInfo.Credentials, false);
			}
			else
			{
				userInteractiveService.ShowInfo(ConfigStorage.SuccessConfWillBeRestart1);
				await configuratorSwitch.ReConnectAsync(configuratorServerInfo.Credentials, true);
			}
		}

		private static bool IsChannelBindingsDifferent(ConfigChannelBindings oldConfig, ConfigChannelBindings newConfig)
		{
			// Only ServerId is compared, and only for keys present in both sets. A key with no
			// match (null Value) is skipped. For example, channel A bound to server 1 at first and
			// to server 2 now gives true, while a channel that exists on one side only gives no
			// difference.
			var different = false;
			foreach (var oldBind in oldConfig.Bindings)
			{
				var newBind = newConfig.Bindings.FirstOrDefault(v => v.Key == oldBind.Key);
				if (newBind.Value != null)
					if (oldBind.Value.ServerId != newBind.Value.ServerId)
						different = true;
			}

			foreach (var newBind in newConfig.Bindings)
			{
				var oldBind = oldConfig.Bindings.FirstOrDefault(v => v.Key == newBind.Key);
				if (oldBind.Value != null)
					if (newBind.Value.ServerId != oldBind.Value.ServerId)
						different = true;
			}

			return different;
		}
	}
}
