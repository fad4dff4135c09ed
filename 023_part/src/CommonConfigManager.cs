using System;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;

/// <summary>
/// Обработчик изменения конфигурации на стороне клиента.
/// </summary>
public class CommonConfigManager : IService, ICommonConfigReader, ICommonConfigController
{
	// Текущая версия общего конфига
	CommonConfig _currentCommonConfig;

	// Обработчик вызова события изменения конфигурации просходит только 1 раз
	bool _isConfigChanged = false;

	/// <summary>
	/// Событие при изменении конфигурации
	/// </summary>
	public event Action<CommonConfigChangingEventArgs> CommonConfigChanging;

	/// <summary>
	/// Событие: Значимое изменение конфигурации
	/// </summary>
	public event Action RestartRequested;

	/// <summary>
	/// Событие: Не значимое изменение конфигурации
	/// </summary>
	public event Action ConfigUpdated;

	/// <summary>
	/// Определен ли конфиг в настоящий момент? (Определен - true, нет - false)
	/// </summary>
	public bool HasCommonConfig
	{
		get
		{
			return _currentCommonConfig != null;
		}
	}

	/// <summary>
	/// Получить общий конфиг
	/// </summary>
	/// <returns></returns>
	public CommonConfig GetCommonConfig()
	{
		if (_currentCommonConfig == null)
			throw new CommonConfigNotFoundException();
		return _currentCommonConfig;
	}

	/// <summary>
	/// Обновить конфигурцию (для загружающих ключей)
	/// </summary>
	/// <param name="commonConfig"></param>
	public void SetCommonConfig(CommonConfig commonConfig)
	{
		// Captured before the handlers run, so the very first assignment only stores the config
		// and never triggers a refetch through OnConfigChanged.
		bool notFirstConfigSetting = _currentCommonConfig != null;
		CommonConfigChangingEventArgs eventArgs = new CommonConfigChangingEventArgs(_currentCommonConfig, commonConfig);
		CommonConfigChanging?.Invoke(eventArgs);
		// A handler can veto the change; the stored config then stays as it was and no refresh
		// happens.
		if (eventArgs.CancelChange)
			return;
		_currentCommonConfig = commonConfig;
		if (notFirstConfigSetting)
		{
			OnConfigChanged();
		}
	}

	/// <summary>
	/// Когда конфиг поменялся необратимо как минимум для одного клиента - доступа
	/// Это событие не значит, что сам конфиг поменялся. Это значит, 
	///  что подпищики считают, что поменялся без них.
	///  (например, каналы объединились - базовый канал перепилился)
	/// </summary>
	public void OnConfigChangedCritical()
	{
		// Shares the flag with OnConfigChanged, so only one restart request goes out until the
		// flag is cleared again.
		if (_isConfigChanged)
			return;
		_isConfigChanged = true;

		ErrorLogger.Info("Перезагружаем клиент, т.к. конфигурация изменилась!");
		
		RestartRequested?.Invoke();
	}

	/// <summary>
	/// Вызывается когда конфиг поменялся - в клиентах необходимо его перезагрузить
	/// </summary>
	public void OnConfigChanged()
	{
		// Guards against re-entry while a refetch is in progress, so one change produces at most
		// one fetch.
		if (_isConfigChanged)
			return;
		_isConfigChanged = true;

		var oldCommonConfig = _currentCommonConfig;
		var newCommonConfig = RequestNewCommonConfig();
		// No server answered, so the flag is cleared to let a later change try again, and the old
		// config stays in place.
		if (newCommonConfig == null)
		{
			_isConfigChanged = false;
			return;
		}

		var logger = ErrorLogger.PutTagOnData("ChannelsDeletedOrAddedInConfig");
		logger.LogInfo("Попытка обновить общую конфигурацию без перезагрузки.");
		LocalConfig localConfig = new LocalConfig();
		localConfig.Initialize(newCommonConfig);
		// Channels are rebuilt locally before the comparison, so both sides of
		// DoChannelsMatchInConfigs have the same local form.
		newCommonConfig.SetChannelsConfig(localConfig.ConstructLocalChannelsConfig(newCommonConfig.ChannelsConfig, true, true));

		if (!DoChannelsMatchInConfigs(oldCommonConfig.ChannelsConfig, newCommonConfig.ChannelsConfig))
		{
			ErrorLogger.PutTagOnData("ChannelsToServersBindingsChangedProcess").LogInfo("Не совпадают конфигурации каналов - нужна перезагрузка клиентов");
			// Cleared first because OnConfigChangedCritical returns early while the flag is set
			// and the restart would be lost.
			_isConfigChanged = false;
			OnConfigChangedCritical();
		}

		// The new config is stored and ConfigUpdated is raised even after a restart was requested.
		_currentCommonConfig = newCommonConfig;

		_isConfigChanged = false;
		ConfigUpdated?.Invoke();
	}

	/// <summary>
	/// Обновить состояния после изменения конфигурации
	/// </summary>
	public void ResetChangedConfigState()
	{
		_isConfigChanged = false;
	}

	/// <summary>
	/// Выполнить действие
	/// </summary>
	/// <param name="action"></param>
	public void SynchronizedBlock(Action action)
	{
		if (action == null)
			throw new ArgumentNullException("action");
		action();
	}

	#region PRIVATE

	/// <summary>
	/// Tries the servers in the order of the current config and returns the first config received;
	/// null if every server throws ConfigProviderException. Other exceptions propagate.
	/// </summary>
	CommonConfig RequestNewCommonConfig()
	{
		var session = SharedVariableProvider.GetCurrentSession();
		var commonConfig = GetCommonConfig();
		CommonConfig newConfig = null;
		// создаем провайдер для конфигурации для подкючения к врменному серверу
		foreach (var server in commonConfig.Servers)
		{
			string serverName = ServerAddressBuilder.ComposePath(server.Ip, server.Port);
			try
			{
				var tempProvider = new ConfigProvider(serverName, session.GetServerConnectionKey());
				newConfig = tempProvider.GetSingleUserConfig(ClientsConfigPriority.Normal);
				break;
			}
			catch (ConfigProviderException) 
			{
				continue; 
			}
		}
		return newConfig;
	}

	/// <summary>
	/// Compares by channel Id only, so the result is true when both sets hold the same Ids even if
	/// other channel settings differ. Checking both directions catches a renamed Id even when the
	/// counts are equal.
	/// </summary>
	bool DoChannelsMatchInConfigs(ChannelsConfig channelsConfigOld, ChannelsConfig channelsConfigNew)
	{
		var logger = ErrorLogger.PutTagOnData("ChannelsToServersBindingsChangedProcess");
		if (channelsConfigOld.SecChannelsCount != channelsConfigNew.SecChannelsCount)
		{
			logger.LogInfo(string.Format(
				"Не совпадают количества каналов в конфигурациях (старая: {0}, новая: {1}) - нужна перезагрузка клиентов",
				    channelsConfigOld.SecChannelsCount,
				    channelsConfigNew.SecChannelsCount));
			return false;
		}
		foreach (SecChannel channel in channelsConfigOld.SecChannels)
		{
			if (channelsConfigNew.GetChannel(channel.Id) == null)
			{
				logger.LogInfo(string.Format(
					"В новой конфигурации нет канала {0} из старой - нужна перезагрузка клиентов",
				    channel.Id));
				return false;
			}
		}
		foreach (SecChannel newChannel in channelsConfigNew.SecChannels)
		{
			if (channelsConfigOld.GetChannel(newChannel.Id) == null)
			{
				logger.LogInfo(string.Format(
					"В старой конфигурации нет канала {0} из новой конфигурации - нужна перезагрузка клиентов",
				    newChannel.Id));
				return false;
			}
		}
		return true;
	}

	#endregion
}
