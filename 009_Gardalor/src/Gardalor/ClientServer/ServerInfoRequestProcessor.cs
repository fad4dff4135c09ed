/*
 * Sends one ServerInfoEx describing the server to the requesting client, with no authentication,
 * config or license required. The constructor rejects four null dependencies, then combines all
 * five into a ServerInfoFiller wrapped in a ServerInfoProvider. _Initialize does nothing. The
 * first _PrepareDataForSending call asks the provider for info built for the client's address,
 * queues it and marks the work as done.
 */
using System;
using Gardalor.ConfigProviding;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = false, NeedConfig = false, NeedLicense = false, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class ServerInfoRequestProcessor : StreamedRequestProcessor<ServerInfoRequest, ServerInfoEx>
    {
        #region Variables

        private readonly ServerInfoProvider _serverInfoGetter;

        private DataQueue<ServerInfoEx> _queue;

        /// <summary>
        /// Set after the response is queued, so _WorkDone reports completion only once there is
        /// something to send.
        /// </summary>
        private bool _workDone;

        #endregion //Variables

        #region Methods
        
        public override string ToString()
        {
            return "ServerInfoRequestProcessor";
        }

        public ServerInfoRequestProcessor(ISingleServerConfigReader serverConfigReader, IStatusProbe serverStatusService, IpDevicePackInfo ipDevicePackInfo, PlatformServicesProvider platformServicesProvider, IServerReserving serverReserving)
        {
            // The queue is created before the argument checks, so a throwing constructor still
            // leaves it allocated on the discarded instance.
            _queue = new DataQueue<ServerInfoEx>(1, false, false);

            if(serverConfigReader == null)
                throw new ArgumentNullException("serverConfigReader");
            if(serverStatusService == null)
                throw new ArgumentNullException("serverStatusService");
            if(ipDevicePackInfo == null)
                throw new ArgumentNullException("ipDevicePackInfo");
            if (platformServicesProvider == null)
                throw new ArgumentNullException("platformServicesProvider");

            queueReader = _queue;
            MaxSentObjects = 1;

        // The provider is built once per processor instance and reused by _PrepareDataForSending.
        var infoGetter = new ServerInfoFiller(serverConfigReader, serverStatusService, ipDevicePackInfo, platformServicesProvider,
                serverReserving);
            _serverInfoGetter = new ServerInfoProvider(infoGetter);
        }

        protected override void _Initialize(ServerInfoRequest request)
        {
        }

        protected override void _PrepareDataForSending(ServerInfoRequest request)
        {
            // The client address from ClientData is passed in, so the info is built for the
            // calling client.
            ServerInfoEx response = _serverInfoGetter.CreateServerInfo(ClientData.ClientAddress);

            _queue.Enqueue(response);

            _workDone = true;
        }

        protected override bool _WorkDone { get { return _workDone; } }

        protected override void _Release()
        {
            _queue = null;
        }

      #endregion //Methods

    } //class 

} //namespace
