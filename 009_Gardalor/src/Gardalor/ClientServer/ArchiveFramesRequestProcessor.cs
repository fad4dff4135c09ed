/*
 * Streams archive frames to a client. _Initialize builds an ArchiveFramesReader that fills a
 * shared DataQueue, and the streaming base class drains that queue through queueReader. The
 * request is first validated as a common archive request. Sound is dropped from the receiver
 * parameters when the client may not receive it. The stream ends once the reader has stopped and
 * the queue is empty.
 */
using Gardalor.Archiving;
using Gardalor.Config;

namespace Gardalor.ClientServer
{
	[RequestProcessorRegInfo(NeedConfig = true, NeedLicense = true, NeedAuth = true, NeedSameVersion = false)]
	public class ArchiveFramesRequestProcessor :
		StreamedRequestProcessor<ArchiveFramesRequest, object>
	{
		private readonly RequestValidator _requestValidator;
		private readonly DataQueue<object> _queue;
		private ArchiveFramesReader _archiveReadFramesSyncManager;

		public override string ToString()
		{
			return "ArchiveFramesRequestProcessor";
		}

		public ArchiveFramesRequestProcessor(RequestValidator requestValidator)
			: base()
		{
			_queue = new DataQueue<object>(2048, false, false);
			_requestValidator = requestValidator;
			MaxSentObjects = 5;
			// The base class reads outgoing objects from this field, so the reader and the sender
			// share one queue.
			queueReader = _queue;
		}

		protected override void _Initialize(ArchiveFramesRequest reqeust)
		{
			var receiverParams = reqeust.ReceiverParams;
			// Rebuilds the parameters with a null sound link instead of rejecting the request, so
			// video still flows to clients that lack sound rights.
			if (receiverParams.SoundLink != null && !_requestValidator.CanReceiveSound(reqeust, ClientData))
			{
				receiverParams = new ArchiveFramesReceiverParams(
					receiverParams.GroupId,
					receiverParams.ChannelId,
					receiverParams.VideoLink,
					null,
					receiverParams.SessionId,
					receiverParams.IsForward,
					receiverParams.Speed,
					receiverParams.CanSkipFrames,
					receiverParams.ForceOnlyI,
					receiverParams.ForceOnlyIfromDb,
					receiverParams.OneVideoFrameOnly,
					receiverParams.SearchType,
					receiverParams.DisableOldArchive);
			}

			_archiveReadFramesSyncManager =
				new ArchiveFramesReader(
					new ArchiveFramesSource2(ServerContext.GetArchiveStatistics()),
					receiverParams,
					_queue,
					reqeust.MaxBufferedVideoFrames,
					reqeust.ArchiveType);

			_archiveReadFramesSyncManager.StartWork();
		}

		protected override void _PrepareDataForSending(ArchiveFramesRequest reqeust)
		{
		}

		protected override bool _WorkDone
		{
			get
			{
				// This is also true before _Initialize has created the reader, as long as nothing
				// is queued.
				return !(_archiveReadFramesSyncManager != null && _archiveReadFramesSyncManager.IsWorking) && _queue.Count == 0;
			}
		}

		protected override void _Release()
		{
			_queue?.Clear();
			_archiveReadFramesSyncManager?.StopWork();
		}

		protected override System.Exception _ValidateRequestSafe(ArchiveFramesRequest request)
		{
			return _requestValidator.ValidateCommonArchiveRequest(request, ClientData);
		}
	}
}
