/*
 * Gets server info for the current session: with no session it returns a finished task holding
 * null, otherwise a long-running task sends a ServerInfoRequest to the session's address.
 */
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;

/// <summary>
/// Провайдер информации о сервере.
/// </summary>
public class ServerInfoProvider : IService, IServerInfoProvider
{
	public Task<ServerInfoEx> GetServerInfoAsync()
	{
		try
		{
			var session = SharedVariableProvider.GetCurrentSession();

			if (session == null)
				return Task.FromResult<ServerInfoEx>(null);

			return Task.Factory.StartNew(() =>
			{
				// The as cast gives null when the reply is not a ServerInfoEx.
				return ServerRequestExecutor.SecureCallSocketServer(
				   new ServerInfoRequest(ServerAddressBuilder.ComposePath(session.Ip, session.Port))) as ServerInfoEx;
			}, TaskCreationOptions.LongRunning);
		}
		catch (System.Exception ex)
		{
			ErrorLogger.ProcessException(ex, "Ошибка при получении конфигурации сервера");
		}
		return Task.FromResult<ServerInfoEx>(null);
	}
}
