/*
 * Moves this server's configuration storage location, on request from a user with configure
 * rights. All the work happens in _ValidateRequestSafe, which returns failures as a
 * ConfigStorageException instead of throwing, so ProcessRequestInternal is empty. It reads the
 * shared config to check rights and deletes the stored server config for the requested storage id.
 * It then builds a StorageInfo from the consolidated config's super user credentials, the
 * requested URL and the local server id, and passes it to the redirect service.
 */
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.ClientServer;
using Gardalor.Config;
using ConfigStorage.Requests;

namespace ConfigStorage.RequestProcessors.Storage
{
    [RequestProcessorRegInfo(
        NeedSameVersion = true, 
        NeedAuth = false, 
        NeedConfig = false, 
        NeedLicense = false, 
        CanExecuteWhenIncorrectState = false)]
    internal class ActivateStorageRequestProcessor : RequestProcessor<ActivateStorageRequest>
    {
        private readonly ClientInfoSettings _configStorageService;
	    private readonly ServerProvidingService _serverProvidingService;

		public ActivateStorageRequestProcessor(ClientInfoSettings configStorageService, ServerProvidingService serverProvidingService)
        {
			_configStorageService = configStorageService;
	        _serverProvidingService = serverProvidingService;
		}

        protected override void ProcessRequestInternal(ActivateStorageRequest request)
        {
        }

        protected override System.Exception _ValidateRequestSafe(ActivateStorageRequest request)
        {
            try
            {
                CommonConfig publicData = null;
	            try
	            {
		            publicData = _serverProvidingService.ClientDataProvider.GetConfig();
	            }
	            catch (System.Exception Exc)
	            {
		            Log.LogException(Exc, "Не смогли считать конфигурацию, необходимую для проверки прав на выставление статуса хранилища.");
		            // The read error is logged here and rethrown, so the outer catch returns it
		            // wrapped.
		            throw;
	            }

                // When the config read returns null, the rights check is skipped and activation
                // continues.
                if (publicData != null 
					&& !ConfigExtensions.CanConfigure(publicData, request.AuthInfo))
                {
                    // A failed rights check counts toward anti-flood, just like a wrong login or
                    // password.
                    CheckAntiFloodWhenIncorrectLoginOrPassword();
                    Log.AuthLog.LogInfo(
                        $"Невозможно активировать ЕХК. У пользователя {request.AuthInfo} нет прав на конфигурирование.");
                    throw new ConfigStorageNoRigthsToConfigureException(
                        "User " + request.AuthInfo + " has no access rigths to configure (set storage)");
                }

                _configStorageService.ConfigStorageWriter.DeleteServerConfig(request.StorageId);

                var consolidatedData = _configStorageService.ConfigStorageReader.GetConfig();
                var serverId = _serverProvidingService.SingleServerConfigReader.TryGetServerId();

                // The new storage is reached with the super user credentials from the consolidated
                // config, not with the requesting user's.
                var storageInfo = new ConfigStorage.StorageProviding.StorageInfo(
                    AuthInfo.CreateFromStrings(consolidatedData.SuperUser, consolidatedData.SuperPass),
                    request.ServerUrl, serverId);

                Log.StorageLog.LogInfo(
                    $"ModifyStorageLocation from ActivateStorageRequestProcessor: {storageInfo.StorageUrl}");

                _serverProvidingService.RedirectService.ModifyStorageLocation(request.AuthInfo, storageInfo);
            }
            catch (System.Exception ex)
            {
                // Every failure, missing rights included, comes back as the inner exception of
                // this one; a null return means success.
                return new ConfigStorageException($"{this}: ошибка при обработке запроса на сервере.", ex);
            }
            
            return null;
        }
    }
}
