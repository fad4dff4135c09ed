/*
 * Fetches one server's update status on demand for the dynamic data collector, from the servers
 * given at construction, whose ids form Sources. ReceiveData first tries the stored credentials.
 * If that gives no result and no error, or fails authentication, it retries with the default
 * credentials. If the first request throws anything else, it asks the server for its ServerInfo
 * without credentials and builds a minimal ServerUpdateInfo from the version. Null means the id is
 * unknown, the server gave no usable answer, or the retries failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.DynamicDataCollecting;
using Gardalor.ServerUpdate;
using Gardalor.ServerUpdate.Requests;

namespace Configurator.ServerUpdate
{
	class ServerUpdateInfoDynamicReceiver : IDynamicDataReceiver<ServerUpdateInfo>
	{
		/// <summary>
		/// A server whose version is below this, or does not parse, is marked old. One at or above
		/// it is marked as having problems instead. For example, 2.2.9 gives IsServerOld true, and
		/// 2.4 gives IsServerProblems true.
		/// </summary>
		private static readonly Version MinWorkedVersion = new Version(2, 3, 0);
		private readonly AuthInfo _authInfo;

		private readonly IMcLogger _logger;

		private readonly ShrinkedLogger _shrinkLogger;

		private readonly List<SecServer> _servers;

		public List<Guid> Sources { get; private set; }

		public ServerUpdateInfoDynamicReceiver(AuthInfo authInfo, IEnumerable<SecServer> servers)
		{
			_authInfo = authInfo;
			_logger = Logger.CreateLogger("ServerUpdate");
			_shrinkLogger = new ShrinkedLogger("ServerUpdate", 60000, false);

			// Copies the caller's servers into a new list, and Sources is built from that copy.
			_servers = new List<SecServer>(servers);
			Sources = new List<Guid>(_servers.Select(server => server.Id));
		}

		public ServerUpdateInfo ReceiveData(Guid serverId)
		{
			var server = _servers.FirstOrDefault(secServer => secServer.Id == serverId);
			if (server == null)
			{
				return null;
			}

			var serverName = server.Name;
			var serverUrl = server.GetServerUrl();

			var requestInfo = new GetServerUpdateInfoRequest(serverUrl, _authInfo);
			ServerUpdateInfo result = null;

			try
			{
				// A response of another type becomes null through the as cast and falls through to
				// the default-credential retry.
				result = RequestExecutor.ExecuteSync(requestInfo) as ServerUpdateInfo;
			}
			catch (ServerNotAuthentificatedException)
			{
				_logger.LogInfo(string.Format("Не удалось аутентифицироваться на сервере для получения статуса обновления {0}", serverUrl));
			}
			catch (Exception)
			{
				// некорректный пользователь мог быть, пойдем по циклу и узнаем можно ли вообще запросить
				try
				{
					var serverInfo = RequestExecutor.ExecuteSync(new ServerInfoRequest(serverUrl)) as ServerInfo;
					if (serverInfo == null)
					{
						// Rethrows the outer exception inside the inner try. It lands in the inner
						// catch, and the method returns null.
						throw;
					}

					Version serverVer;
					bool isServerOld = true;
					if (Version.TryParse(serverInfo.ServerVersion, out serverVer))
					{
						isServerOld = (serverVer < MinWorkedVersion);
					}
					var isServerProblems = !isServerOld;

					return new ServerUpdateInfo
					       	{
					       		IsServerOld = isServerOld,
					       		IsServerProblems = isServerProblems,
					       		ServerId = serverId,
					       		ServerName = serverName,
					       		ServerVersion = serverInfo.ServerVersion,
					       	};
				}
				catch (Exception)
				{
					_shrinkLogger.LogInfo(string.Format("Нет доступа до сервера {0}.", serverUrl), "Нет возможности получить статус обновления", false);
					return null;
				}
				
			}
			
			// The server name from local config replaces whatever name the server reported.
			if (result != null)
			{
				result.ServerName = serverName;
				return result;
			}

			// аутентификация не была пройдена, нету бросаний, нету нормальных ответов
			// попробуем дефолтные логин/пароль
			_logger.LogInfo(string.Format("Попытка аутентифицироваться на сервере с дефолтными логином-паролем. Сервер {0}", serverUrl));
			try
			{
				result = RequestExecutor.ExecuteSync(new GetServerUpdateInfoRequest(serverUrl, AuthInfo.GetDefault())) as ServerUpdateInfo;
				if (result != null)
				{
					result.ServerName = serverName;
				}
			}
			catch (ServerNotAuthentificatedException)
			{
				_logger.LogInfo(string.Format("Не удалось аутентифицироваться на сервере {0} даже с дефолтными логином-паролем.", serverUrl));				
			}
			catch (Exception)
			{
				// Any failure other than authentication ends in null. An authentication failure
				// also ends in null through the final return, because result is still null.
				return null;
			}

			return result;
		}
	}
}
