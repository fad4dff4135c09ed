using Gardalor;
using Gardalor.ClientServer;
using GUISDK.Helpers;
using Gardalor.Infrastructure;

namespace DordeTec
{
	/// <summary>
	/// Хранит информацию об отдельном сервере.
	/// </summary>
	public class StandaloneInfo : IStandaloneInfo
	{
        private readonly ServerInfo _serverInfo;

		public StandaloneInfo(ServerInfo serverInfo)
		{
			_serverInfo = serverInfo;
		}

		#region Implementation of IStandaloneInfo

		/// <summary>
		/// Возвращает строку с состоянием отдельного сервера.
		/// <example> Запущен</example>
		/// </summary>
		public string ServerStateString
		{
			get 
			{ 
				// The Default state is shown as an empty string rather than a localized name.
				return _serverInfo.ServerState == ServerStates.None
							? string.Empty
							: EnumExtensions.GetLocalizedDescription(_serverInfo.ServerState);
			}
		}

		/// <summary>
		/// Возвращает признак корректности состояния отдельного сервера.
		/// </summary>
		public bool IsStatusCorrect
		{
			get
			{
                return ServerInfoHelper.IsStatusCorrect(_serverInfo);
			}
		}

        /// <summary>
        /// Возвращает BallonServerState
        /// </summary>
        public string BallonServerState
        {
            get
            {
                return _serverInfo.ServerState == ServerStates.None
                           ? string.Empty
                           : EnumExtensions.GetLocalizedDescription(_serverInfo.ServerState);
            }
        }
		
		/// <summary>
		/// Возвращает номер порта для работы с сервером.
		/// </summary>
		public int ServerPort
		{
			// A null _serverInfo falls back to port 8080.
			get { return _serverInfo?.ServerPort ?? 8080; }
		}

		/// <summary>
		/// Возвращает признак, что сервер активен и доступен для подключения.
		/// </summary>
		public bool IsServerActive
		{
			// The property patterns give false when _serverInfo is null, so these flags never
			// throw.
			get { return _serverInfo is {ServerState: ServerStates.Started}; }
		}

		/// <summary>
		/// Возвращает признак, что сервер можно настроить.
		/// </summary>
		public bool IsCanConfigureServer
		{
			get { return _serverInfo is {ServerState: ServerStates.NoLicense}; }
		}

		/// <summary>
		/// Возвращает признак некорректного состояния отдельного сервера.
		/// </summary>
		public bool IsInvalidServer
		{
			get
			{
				return _serverInfo is {ServerState: ServerStates.NoLicense or ServerStates.ConfigError or ServerStates.Error};
			}
		}
        
        /// <summary>
		/// Возвращает признак корректности Лицензии
		/// </summary>
        public bool IsLicenceCorrect
        {
	        // A null _serverInfo also gives false here, so a missing server does not count as a
	        // correct licence.
	        get { return _serverInfo is {ServerState: not ServerStates.NoLicense}; }
        }

		#endregion
        /// <summary>
        /// Получить строку, описывающую состояние сервера
        /// </summary>
        public string GetStandaloneInfoString()
        {
            return ServerInfoHelper.GetServerInfoString(_serverInfo);
        }
	}
}
