/*
 * Returns the attachment status for the request's server id, as read from the configuration
 * storage, wrapped in a Box so it can be streamed as the response data. The redirect base class
 * receives the redirect service and the same reader.
 */
using Gardalor;
using Gardalor.ClientServer;
using ClientLib.ClientServer;
using Gardalor.ConfigProviding;

namespace ConfigStorage.RequestProcessors.Storage
{
    /// <summary>
    /// Обработчик запроса на статус присоединения системы
    /// </summary>
    [RequestProcessorRegInfo(NeedSameVersion = true, NeedAuth = false, NeedConfig = false, NeedLicense = false, CanExecuteWhenIncorrectState = false)]
    internal class ServerAttachmentStatusRequestProcessor : RedirectStreamedRequestProcessor<ServerAttachmentStatusRequest, Box<ServerAttachmentStatus>>
    {
        private readonly IConfigSource _configStorageReader;

        public ServerAttachmentStatusRequestProcessor(ClientInfoSettings configStorageService, ServerProvidingService serverProvidingService)
            : base(serverProvidingService.RedirectService, configStorageService.ConfigStorageReader)
        {
            _configStorageReader = configStorageService.ConfigStorageReader;
        }

        protected override Box<ServerAttachmentStatus> GetData(ServerAttachmentStatusRequest request)
        {
            return new Box<ServerAttachmentStatus>(_configStorageReader.GetServerAttachmentStatus(request.ServerId));
        }
    }
}
