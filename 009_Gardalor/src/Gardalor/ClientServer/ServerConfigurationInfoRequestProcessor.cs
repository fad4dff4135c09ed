/*
 * Sends one ServerConfigurationInfo that identifies the server's stored configuration, without
 * requiring authentication. _Initialize does nothing. The first _PrepareDataForSending call builds
 * the response from the general config parameters, queues it and marks the work as done. When no
 * configuration exists, the response carries empty Guids and DateTime.MinValue, so the client can
 * tell that no configuration is present.
 */
using System;
using System.Security.Authentication;
using Gardalor.Common;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = false, NeedConfig = false, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class ServerConfigurationInfoRequestProcessor : StreamedRequestProcessor<ServerConfigurationInfoRequest, ServerConfigurationInfo>
    #region Variables

    {
        private DataQueue<ServerConfigurationInfo> _queue;

        /// <summary>
        /// Becomes true only after the single response has been queued; until then _WorkDone
        /// reports the request as unfinished.
        /// </summary>
        private bool _workDone;

        private readonly IGeneralConfigParamsReader _generalConfigParams;
        #endregion //Variables
            #region Methods

        public override string ToString()
        {
            return "ServerConfigurationInfoRequestProcessor";
        }

        public ServerConfigurationInfoRequestProcessor(
            IGeneralConfigParamsReader generalConfigParams)
        {
            // Queue size and MaxSentObjects are both 1, matching the single response.
            _queue = new DataQueue<ServerConfigurationInfo>(1, false, false);
            _generalConfigParams = generalConfigParams;
            queueReader = _queue;
            MaxSentObjects = 1;
        }

        protected override void _Initialize(ServerConfigurationInfoRequest request)
        {
        }

        protected override void _PrepareDataForSending(ServerConfigurationInfoRequest request)
        {
            // ConfigExists alone chooses between the real Id, RevId and TimeStamp and the empty
            // placeholder values.
            ServerConfigurationInfo response = _generalConfigParams.ConfigExists ? new ServerConfigurationInfo(_generalConfigParams.Id, _generalConfigParams.RevId, _generalConfigParams.TimeStamp)
                                                                                  : new ServerConfigurationInfo(Guid.Empty, Guid.Empty, DateTime.MinValue);

            _queue.Enqueue(response);

            _workDone = true;
        }

        protected override bool _WorkDone { get { return _workDone; } }

        protected override void _Release()
        {
            _queue = null;
        }

              #endregion //Methods

    }
}
