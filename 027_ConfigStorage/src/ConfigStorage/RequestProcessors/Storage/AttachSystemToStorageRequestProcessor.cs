/*
 * Attaches a system's configuration to this storage for an authenticated caller by passing the
 * attached config and the current User to the storage writer. The redirect base class receives the
 * redirect service and the same writer.
 */
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests.ConfigWriter;
using ClientLib.ClientServer;
using Gardalor.ClientServer;

namespace ConfigStorage.RequestProcessors.Storage
{
	[RequestProcessorRegInfo(NeedSameVersion = true, NeedAuth = true, NeedConfig = false, NeedLicense = false, CanExecuteWhenIncorrectState = false)]
	internal class AttachSystemToStorageRequestProcessor : RedirectCommandRequestProcessor<AttachSystemToStorageRequest>
	{
		private readonly AuthInfoChecker _authInfoChecker;
		private readonly IConfigWriter _configStorageWriter;

		public AttachSystemToStorageRequestProcessor(ServerProvidingService serverProvidingService, ClientInfoSettings configStorageService)
			: base(serverProvidingService.RedirectService, configStorageService.ConfigStorageWriter)
		{
			_authInfoChecker = configStorageService.AuthInfoChecker;
			_configStorageWriter = configStorageService.ConfigStorageWriter;
		}

		protected override void ExecuteCommand(AttachSystemToStorageRequest request)
		{
			try
			{
				// A wrong login counts toward anti-flood before the auth exception is raised.
				if (!_authInfoChecker.CheckAuthInfo(request.AuthInfo, $"{ToString()}  {request.ServerUrl}"))
				{
					CheckAntiFloodWhenIncorrectLoginOrPassword();
					throw new ConfigStorageAuthException($"{this}: Неправильная авторизация на хранилище.");
				}
                _configStorageWriter.AttachSystemAndSaveConfig(request.AttachedConfig, User);
			}
			catch (ConfigStorageServerAlreadyExistsException)
			{
				// Rethrown unchanged so the caller sees the already-exists type; every other
				// exception is wrapped below, with the original kept as the inner exception.
				throw;
			}
			catch (System.Exception ex)
			{
				throw new ConfigStorageException($"{this}: ошибка при обработке запроса на сервере.", ex);
			}
		}
	}
}
