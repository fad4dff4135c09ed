/*
 * Answers with the largest face recognition database size allowed by the license parameters of any
 * server in the stored configuration, returned as an object for streaming. The redirect base class
 * receives the redirect service and the same config reader used here.
 */
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.ClientServer.FaceRecognitionLicense;
using Gardalor.Config;

namespace ConfigStorage.RequestProcessors.Storage
{
    /// <summary>
    /// Обработчик запроса на получение максимального размера базы лицевого распознавания
    /// </summary>
    [RequestProcessorRegInfo(NeedSameVersion = false, NeedAuth = false, NeedConfig = true, NeedLicense = true, CanExecuteWhenIncorrectState = false)]
    internal class FaceRecognDatabaseSizeRequestProcessor : RedirectStreamedRequestProcessor<FaceRecognDatabaseSizeRequest, object>
    {
        private readonly IConfigSource _configStorageReader;

        /// <summary>
        /// Конструктор
        /// </summary>
        public FaceRecognDatabaseSizeRequestProcessor(
            ClientInfoSettings configStorageService,
            ServerProvidingService serverProvidingService)
            : base(serverProvidingService.RedirectService, configStorageService.ConfigStorageReader)
        {
            _configStorageReader = configStorageService.ConfigStorageReader;
        }

        protected override object GetData(FaceRecognDatabaseSizeRequest request)
        {
            var config = _configStorageReader.GetConfig();

            // Takes the maximum over all servers; for example, servers licensed for 1000 and 5000
            // give 5000.
            return config.Servers.Select(server => server.LicParams).Select(@params => @params.MaxFaceRecognDatabaseSize).Max();
        }
    }
}
