using ConfigStorage.StorageProviding;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.ConfigProviding;
using Gardalor.ConfigProviding.Requests;

namespace ConfigStorage.RequestProcessors.Storage
{
    /// <summary>
    /// Tells this server where its system's storage is (the configurator tells each server of a system when the storage
    /// moves or systems merge): the storage requests that it cannot answer go there from then on. Only a user who may
    /// configure the system may tell it.
    /// </summary>
    [RequestProcessorRegInfo(NeedSameVersion = false, NeedAuth = true, NeedConfig = false, NeedLicense = false, CanExecuteWhenIncorrectState = true)]
    internal class ModifyStorageLocationRequestProcessor : RequestProcessor<ModifyStorageLocationRequest>
    {
        private readonly ServerProvidingService _serverProvidingService;

        public ModifyStorageLocationRequestProcessor(ServerProvidingService serverProvidingService)
        {
            _serverProvidingService = serverProvidingService;
        }

        protected override void ProcessRequestInternal(ModifyStorageLocationRequest request)
        {
            if (!_serverProvidingService.ClientDataProvider.GetConfig().CanConfigure(request.AuthInfo))
                throw new ConfigStorageNoRigthsToConfigureException("User " + request.AuthInfo + " has no access rigths to configure (set storage)");
            _serverProvidingService.RedirectService.ModifyStorageLocation(request.AuthInfo,
                new StorageInfo(request.SuperAuth, request.StorageUrl, request.StorageId));
            Log.StorageLog.LogInfo("ModifyStorageLocation from " + request.InitiatorName + ": " + request.StorageUrl);
        }
    }
}
