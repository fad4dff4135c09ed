using ConfigStorage.StorageProviding;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;

namespace ConfigStorage.RequestProcessors
{
    /// <summary>
    /// A command to the system's config storage: carried out here (ExecuteCommand, on this server's storage, for User)
    /// when this server holds the storage, else handed on to the storage's server (RedirectService).
    /// </summary>
    internal abstract class RedirectCommandRequestProcessor<TRequest> : RequestProcessor<TRequest>
        where TRequest : ServerRequest
    {
        private readonly RedirectService _redirectService;

        /// <param name="configStorageWriter">This server's storage, which ExecuteCommand changes.</param>
        protected RedirectCommandRequestProcessor(RedirectService redirectService, IConfigWriter configStorageWriter)
        {
            _redirectService = redirectService;
        }

        /// <summary>The user of the request in the storage's configuration.</summary>
        protected User User { get; private set; }

        protected abstract void ExecuteCommand(TRequest request);

        protected override void ProcessRequestInternal(TRequest request)
        {
            if (!_redirectService.IsStorageHere)
            {
                _redirectService.Redirect(request);
                return;
            }
            User = _redirectService.GetUser(request.AuthInfo);
            ExecuteCommand(request);
        }
    }

    /// <summary>
    /// A request for data of the system's config storage, answered with one object: GetData (from this server's
    /// storage) when this server holds the storage, else the answer of the storage's server (RedirectService).
    /// </summary>
    internal abstract class RedirectStreamedRequestProcessor<TRequest, TData> : StreamedRequestProcessor<TRequest, TData>
        where TRequest : ServerRequest
    {
        private readonly RedirectService _redirectService;
        private DataQueue<TData> _queue = new DataQueue<TData>(1, false, false);

        /// <param name="configStorageReader">This server's storage, which GetData reads.</param>
        protected RedirectStreamedRequestProcessor(RedirectService redirectService, IConfigSource configStorageReader)
        {
            _redirectService = redirectService;
            queueReader = _queue;
        }

        protected abstract TData GetData(TRequest request);

        protected override void _Initialize(TRequest request)
        {
            _queue.Enqueue(_redirectService.IsStorageHere ? GetData(request) : (TData)_redirectService.Redirect(request));
        }

        protected override void _PrepareDataForSending(TRequest request)
        {
        }

        protected override bool _WorkDone => true;

        protected override void _Release()
        {
            _queue = null;
        }
    }
}
