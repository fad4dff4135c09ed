/*
 * Reports server availability to a client without authentication: one ServerIsAvailableInfo with
 * the server id, whether the server is running and whether a single-server configuration is being
 * applied. _Initialize does nothing. The first _PrepareDataForSending call reads these values from
 * ServerContext, queues the result and marks the work as done.
 */
namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = false, NeedConfig = true, NeedLicense = true, NeedSameVersion = false, CanExecuteWhenIncorrectState = true)]
    internal class ServerIsAvailableRequestProcessor : StreamedRequestProcessor<ServerIsAvailableRequest, ServerIsAvailableInfo>
    {
        #region Variables

        private DataQueue<ServerIsAvailableInfo> _queue;

        /// <summary>
        /// Becomes true only after the response has been queued.
        /// </summary>
        private bool _workDone;

        #endregion //Variables

        #region Methods

        public override string ToString()
        {
            return "ServerIsAvailableRequestProcessor";
        }

        public ServerIsAvailableRequestProcessor()
        {
            _queue = new DataQueue<ServerIsAvailableInfo>(1, false, false);
            MaxSentObjects = 1;
            queueReader = _queue;
        }

        protected override void _Initialize(ServerIsAvailableRequest request)
        {
        }

        protected override void _PrepareDataForSending(ServerIsAvailableRequest request)
        {
            // IsActive is true only when the state equals ServerStates.Started; every other state,
            // including transitional ones, reports false.
            var response = new ServerIsAvailableInfo
            {
                ServerId = global::ServerContext.GetServerId(),
                IsActive = global::ServerContext.GetServerState() == ServerStates.Started,
                IsApplyingSingleServerConfig = global::ServerContext.IsApplyingSingleServerConfig()
            };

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
