/*
 * Relays a camera channel's live video or sound frames to a client. Video and sound requests from
 * the same requester id are paired through two static registries. Each processor attaches its
 * queue to the channel under its own id. When a requester has both, the sound stream is routed
 * into the video processor's queue, and the sound processor's own sound attachment is switched
 * off. Release undoes this routing. A sound processor that has no sound routed to it and an empty
 * queue sends an empty MJPEG frame at most every two seconds, and no request ever finishes on its
 * own.
 */
using System;
using System.Collections.Generic;
using Gardalor.IpDevices;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

using Gardalor.Frames;
using Gardalor.Frames.Video;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Обрабатывает запросы: <see cref="ProxyRequest"/>
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
	internal class ProxyRequestProcessor : StreamedRequestProcessor<ProxyRequest, FrameRef>
	{
		/// <summary>
		/// Keyed by requester id; a later request from the same requester replaces the earlier
		/// entry.
		/// </summary>
		private static readonly Dictionary<Guid, ProxyRequestProcessor> ProxyVideoProcessors = new Dictionary<Guid, ProxyRequestProcessor>();
		private static readonly Dictionary<Guid, ProxyRequestProcessor> ProxySoundProcessors = new Dictionary<Guid, ProxyRequestProcessor>();
		private static readonly object RequestProcessorsLocker = new object();

		public override string ToString()
		{
			return "ProxyRequestProcessor";
		}

		private readonly RequestValidator _requestValidator;

		private readonly Guid _id;

		private DataQueue<FrameRef> _commonQueue;

		/// <summary>
		/// Counts SwitchSoundOn calls not yet matched by SwitchSoundOff; sound is attached only
		/// when the count is at or below zero and detached when it falls back to zero.
		/// </summary>
		private int _soundRequestCount;
		private readonly object _soundSwitchLock;
		private bool _isSendingSound;

		public ProxyRequestProcessor(RequestValidator requestValidator)
		{
			_id = Guid.NewGuid();
			_commonQueue = new DependentAndSoundFrameQueue(20, 20);
			_soundSwitchLock = new object();
			_lastSentDummySoundTick = Environment.TickCount;
			_requestValidator = requestValidator;
			MaxSentObjects = 2;
			queueReader = _commonQueue;
		}

		private void SwitchSoundOn()
		{
			lock (_soundSwitchLock)
			{
				// A repeated SwitchSoundOn without an Off in between does nothing, so the count
				// rises at most once per off/on cycle.
				if (_isSendingSound)
					return;

				var queue = _commonQueue;

				// After _Release has nulled the queue, nothing is attached.
				if (ReferenceEquals(queue, null))
					return;

				_isSendingSound = true;
				var channel = ServerContext.GetServerRealTimeCameraChannel(_proxyRequest.ChannelId);
				// Sound is attached only if the client may receive it, but the counter rises
				// either way.
				if (_requestValidator.CanReceiveSound(_proxyRequest, ClientData) && _soundRequestCount <= 0)
				{
					channel.AttachFrameQueue(
						_proxyRequest.IsAlternativeStream ? ChannelStreamTypes.AlternativeSound : ChannelStreamTypes.MainSound, _id, queue);
				}
				++_soundRequestCount;
			}
		}

		private void SwitchSoundOff()
		{
			lock (_soundSwitchLock)
			{
				_isSendingSound = false;

				var channel = ServerContext.GetServerRealTimeCameraChannel(_proxyRequest.ChannelId);
				if (channel != null)
				{
					// Example: one On then one Off takes the count from 1 to 0 and detaches. An
					// Off with no prior On goes to -1, still detaches, and is reset to 0.
					if (--_soundRequestCount <= 0)
					{
						channel.DetachFrameQueue(_proxyRequest.IsAlternativeStream ? ChannelStreamTypes.AlternativeSound : ChannelStreamTypes.MainSound, _id);
						_soundRequestCount = 0;
					}
				}
			}
		}

		protected override void _Initialize(ProxyRequest request)
		{
			_proxyRequest = request;

			if (request.IsVideo)
			{
				lock (RequestProcessorsLocker)
					ProxyVideoProcessors[request.RequesterId] = this;
			}
			else
			{
				lock (RequestProcessorsLocker)
					ProxySoundProcessors[request.RequesterId] = this;
			}
			
			if (request.IsVideo)
			{
				ServerContext.GetServerRealTimeCameraChannel(request.ChannelId)
					.AttachFrameQueue(request.IsAlternativeStream ? ChannelStreamTypes.AlternativeVideo : ChannelStreamTypes.MainVideo, _id, _commonQueue);

				// Video attaches first; if the requester already has a sound processor, sound is
				// switched on here and off there, so it arrives in this queue.
				var gp = GetPairedRequestProcessor(ProxySoundProcessors);
				if (ReferenceEquals(gp, null))
					return;

				SwitchSoundOn();
				gp.SwitchSoundOff();
			}
			else
			{
				SwitchSoundOn();

				var gp = GetPairedRequestProcessor(ProxyVideoProcessors);
				if (ReferenceEquals(gp, null))
					return;

				gp.SwitchSoundOn();
				SwitchSoundOff();
			}
		}

		private int _lastSentDummySoundTick;
		private ProxyRequest _proxyRequest;
		private const int SendDummySoundTimeout = 2000;

		protected override void _PrepareDataForSending(ProxyRequest request)
		{
			if (_proxyRequest.IsVideo)
				return;

			// RateLimiter.WaitTimeout, given the last tick by reference, limits the empty frame to
			// SendDummySoundTimeout.
			if (!_commonQueue.HasData && !_isSendingSound && RateLimiter.WaitTimeout(ref _lastSentDummySoundTick, SendDummySoundTimeout))
			{
				_commonQueue.Enqueue(new FrameRef(RawFrameWrapper.CreateFromRawFrame(new RawMJPEGFrame { UndecodedRefData = new ReferencedBytes(new byte[] { }) }), _proxyRequest.ChannelId));
			}
		}

		/// <summary>
		/// Always false: the stream lasts until the request is released.
		/// </summary>
		protected override bool _WorkDone => false;

		protected override void _Release()
		{
			var channel = ServerContext.GetServerRealTimeCameraChannel(_proxyRequest.ChannelId);
			if (channel != null)
			{
				if (_proxyRequest.IsVideo)
				{
					channel.FullDetachFrameQueue(_id);
					lock (RequestProcessorsLocker)
						ProxyVideoProcessors.Remove(_proxyRequest.RequesterId);

					// Once this video processor is gone, the paired sound processor gets its own
					// sound attachment back.
					GetPairedRequestProcessor(ProxySoundProcessors)?.SwitchSoundOn();
				}
				else
				{
					// The video partner stops carrying the sound first, and then this processor's
					// own attachments are removed.
					GetPairedRequestProcessor(ProxyVideoProcessors)?.SwitchSoundOff();
					channel.FullDetachFrameQueue(_id);
					lock (RequestProcessorsLocker)
						ProxySoundProcessors.Remove(_proxyRequest.RequesterId);
				}
			}

			_commonQueue = null;
		}

		private ProxyRequestProcessor GetPairedRequestProcessor(Dictionary<Guid, ProxyRequestProcessor> requestProcessors)
		{
			lock (RequestProcessorsLocker)
			{
				ProxyRequestProcessor requestProcessor;
				// Looks up the partner by this request's requester id; the result is null if none
				// is registered.
				requestProcessors.TryGetValue(_proxyRequest.RequesterId, out requestProcessor);
				return requestProcessor;
			}
		}

		protected override Exception _ValidateRequestSafe(ProxyRequest request)
		{
			return _requestValidator.ValidateProxyRequest(request, ClientData);
		}
	}
}
