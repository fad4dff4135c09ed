/*
 * Answers an archive request for the video fragments of one channel between two times, capped by
 * the request's MaxObjectsNum. The fragment array is fetched once in _Initialize and queued.
 * Nothing is produced afterwards, so the work ends as soon as the base class has drained the
 * queue. Validation goes through the shared RequestValidator together with the client data.
 */
using Gardalor.Archiving;

namespace Gardalor.ClientServer
{
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
    public class GetFragmentsIntervalRequestProcessor : StreamedRequestProcessor<GetFragmentsIntervalRequest, VideoFragment[]>
    {
        #region Variables

        private readonly global::RequestValidator _requestValidator;

        private DataQueue<VideoFragment[]> _queue;

        #endregion //Variables

        #region Methods

        public override string ToString()
        {
            return "GetFragmentsIntervalRequestProcessor";
        }

        public GetFragmentsIntervalRequestProcessor(global::RequestValidator requestValidator)
        {
            _requestValidator = requestValidator;
            _queue = new DataQueue<VideoFragment[]>(8, false, false);
            queueReader = _queue;
            MaxSentObjects = 2;
        }

        protected override void _Initialize(GetFragmentsIntervalRequest request)
        {
            VideoFragment[] fragments = global::ArchiveFragments.GetFragments(request.ChannelId, request.FromTime, request.ToTime,
                request.MaxObjectsNum, request.ArchiveType);
            // A null result queues nothing, so _WorkDone is true immediately and the client gets
            // an empty answer.
            if(fragments != null)
                _queue.Enqueue(fragments);
        }

        /// <summary>
        /// Left empty because everything is queued during _Initialize.
        /// </summary>
        protected override void _PrepareDataForSending(GetFragmentsIntervalRequest request)
        {
            
        }

        protected override bool _WorkDone
        {
            get { return _queue.Count <= 0; }
        }

        protected override void _Release()
        {
            _queue = null;
        }

        /// <summary>
        /// A null return passes the request; a returned exception rejects it.
        /// </summary>
        protected override System.Exception _ValidateRequestSafe(GetFragmentsIntervalRequest request)
        {
            return _requestValidator.ValidateCommonArchiveRequest(request, ClientData);
        }
        #endregion //Methods
    }
}
