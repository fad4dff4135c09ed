using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.Common;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Config.ConfigProviding;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;


namespace ConfigStorage.RequestProcessors {

	/// <summary>
	/// Потоковая передача кадров канала реального времени (видео или звука) через очередь.
	/// </summary>
	[RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
	internal class ProxyServerLiveStreamedRequestProcessor : StreamedRequestProcessor<ProxyServerStreamedRequest, FrameRef> {

		#region Fields

		/// <summary>
		/// Каналы, которые заинтересованы другие процессоры схожего типа.
		/// </summary>
		static readonly Dictionary<Guid, RealTimeCameraChannel> ChannelsMap = new Dictionary<Guid, RealTimeCameraChannel>();


		/// <summary>
		/// Идентификатор этого процессора, чтобы различать кортежи с одинаковыми источниками.
		/// </summary>
		readonly Guid _id = Guid.NewGuid();


		/// <summary>
		/// Валидатор запросов.
		/// </summary>
		readonly RequestValidator _requestValidator;


		/// <summary>
		/// Интерфейс для чтения конфигурационного файла с настройками каналов.
		/// </summary>
		readonly IChannelsConfigReader _channelsConfigReader;


		/// <summary>
		/// Интерфейс для чтения конфигурационного файла с настройками серверов.
		/// </summary>
		readonly IMultiServerConfigReader _multiServerConfigReader;


		/// <summary>
		/// Запись очереди для буферизации потока кадров.
		/// </summary>
		DataQueue<FrameRef> _queue;


		/// <summary>
		/// Потоковый запрос для чтения потока из очереди.
		/// </summary>
		ProxyServerStreamedRequest _request;

		#endregion

		/// <summary>
		/// Fixed name of this processor, independent of the request or channel it serves.
		/// </summary>
		public override string ToString() {
			return "ProxyServerLiveStreamedRequestProcessor";
		}

		#region Construction

		public ProxyServerLiveStreamedRequestProcessor(RequestValidator requestValidator, IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader) {
			// At most two frames are handed to the sender at once, so a slow requester makes the
			// queue drop frames instead of piling them up.
			MaxSentObjects = 2;
			_requestValidator = requestValidator;
			_channelsConfigReader = channelsConfigReader;
			_multiServerConfigReader = multiServerConfigReader;
		}

		#endregion

		#region Channels management

		/// <summary>
		/// Создание объекта-канала для чтения потока кадров (маркированных, или сырых).
		/// </summary>
		/// <param name="serverForChannelResolver"></param>
		/// <param name="chDef">Паспорт канала, для которого создаётся объект.</param>
		/// <param name="request"></param>
		/// <returns>Созданный объект, или null, если паспорт канала не задан.</returns>
		/// <exception cref="ArgumentException"></exception>
		RealTimeCameraChannel CreateRealTimeCameraChannel(IServerForChannelResolver serverForChannelResolver, SecChannel chDef, ProxyServerStreamedRequest request) {
			// A missing passport yields null instead of an exception; the caller then leaves the
			// map untouched.
			if (chDef == null) {
				return null;
			}
			var requestFromClient = request.SubRequest as ProxyRequest;
			if (requestFromClient == null) {
				throw new ArgumentException("request.SubRequest");
			}
			// Without a proxy the camera is opened directly; with one, frames come through another
			// server using this request's credentials.
			RealTimeCameraChannel channel = new RealTimeCameraChannel(true, true) {
				CameraService = !chDef.IsProxyEnabled
			                    ? CameraServiceFactory.GetInstance().ConstructCameraService(chDef)
			                    : (ICameraServiceProvider)new ProxyCameraServiceProvider(serverForChannelResolver, _multiServerConfigReader, chDef.ExtractConnectionParameters(), chDef.ExtractSubStreamParameters(), requestFromClient.AuthInfo),
				ChannelId = chDef.Id,
				Name = chDef.Name
			};
			// Only the two video streams start on their own; the others start only once a queue is
			// attached to them.
			channel.DisableAutoStart(ChannelStreamTypes.Resource4);
			channel.DisableAutoStart(ChannelStreamTypes.Resource3);
			channel.DisableStreamType(ChannelStreamTypes.Resource2);
			// With sound off, both sound stream types are disabled, so either sound variant of the
			// request gets no frames.
			if (!chDef.IsSoundOn) {
				channel.DisableStreamType(ChannelStreamTypes.Sound);
				channel.DisableStreamType(ChannelStreamTypes.Resource0);
			}
			if (!chDef.IsCamMDEnabled) {
				channel.DisableStreamType(ChannelStreamTypes.Resource4);
			}
			channel.EnableAutoStart(ChannelStreamTypes.VideoPrimary);
			channel.EnableAutoStart(ChannelStreamTypes.VideoAdditional);
			return channel;
		}

		/// <summary>
		/// Получение объекта-канала для чтения кадров из него. Если объекта нет, то он создаётся и добавляется в карту каналов.
		/// </summary>
		/// <param name="serverForChannelResolver"></param>
		/// <param name="secChannel">Паспорт канала.</param>
		/// <param name="request"></param>
		/// <returns>Канал, или null, если не удалось его создать.</returns>
		RealTimeCameraChannel GetRealTimeCameraChannel(IServerForChannelResolver serverForChannelResolver, SecChannel secChannel, ProxyServerStreamedRequest request) {
			// Every processor of this type shares one channel object per camera, so lookup and
			// creation must happen under one lock to avoid creating it twice.
			lock (ChannelsMap) {
				if (!ChannelsMap.ContainsKey(secChannel.Id)) {
					RealTimeCameraChannel channel = CreateRealTimeCameraChannel(serverForChannelResolver, secChannel, request);
					if (channel == null) {
						return null;
					}
					ChannelsMap.Add(secChannel.Id, channel);
				}
				// The channel stays in the map after its last queue detaches and is reused by
				// later requests for the same camera.
				return ChannelsMap[secChannel.Id];
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Создание канала, добавление созданной очереди как подписчика, выбор варианта потока.
		/// </summary>
		/// <param name="request"></param>
		protected override void _Initialize(ProxyServerStreamedRequest request) {
			_request = request;
			var subRequest = request.SubRequest as ProxyRequest;
			if (subRequest == null) {
				throw new ArgumentException("_request.SubRequest");
			}

			// Video uses a frame-dependent queue and sound a plain sound queue, each with its own
			// fixed buffer limits.
			_queue = subRequest.IsVideo 
			         ? (DataQueue<FrameRef>)new DependentFrameQueue(3, 5000, false)
					 : new SoundQueue(24, 0, false);
			// The base class reads frames to send from this queue.
			queueReader = _queue;
			// The lock spans both lookup and attach, so a concurrent release cannot detach from
			// the channel in between.
			lock (ChannelsMap) {
				RealTimeCameraChannel channel = GetRealTimeCameraChannel(ServerForChannelResolverHolder.ServerForChannelResolver, _channelsConfigReader.FindChannelConfig(subRequest.ChannelId).ChDef, request);
				// With no channel, the queue stays unsubscribed and the request receives no
				// frames.
				if (channel == null) {
					return;
				}
				if (subRequest.IsVideo) {
					// The alternative flag picks the additional video or Resource0 sound stream;
					// _Release must detach from the same stream type.
					channel.AttachFrameQueue(subRequest.IsAlternativeStream ? ChannelStreamTypes.VideoAdditional : ChannelStreamTypes.VideoPrimary, _id, _queue);
				} else {
					// _id keys the subscription, so several processors can read one stream without
					// displacing each other.
					channel.AttachFrameQueue(subRequest.IsAlternativeStream ? ChannelStreamTypes.Resource0 : ChannelStreamTypes.Sound, _id, _queue);
				}
			}

		}


		protected override void _PrepareDataForSending(ProxyServerStreamedRequest request) {
			// Протокол прокси-сервера для чтения из очереди совпадает с протоколом очереди. Никаких действий дополнительно делать не требуется.
		}


		protected override Boolean _WorkDone {
			// Never done on its own, so streaming goes on until the processor is released.
			get { return false; }
		}


		/// <summary>
		/// Отписка очереди от источника кадров.
		/// </summary>
		protected override void _Release() {
			lock (ChannelsMap) {
				// The map is keyed by the request's ChannelId here, while _Initialize keys it by
				// the found channel passport's Id.
				if (ChannelsMap.ContainsKey(_request.ChannelId)) {
					RealTimeCameraChannel channel = ChannelsMap[_request.ChannelId];
					if (channel != null) {
						var subRequest = _request.SubRequest as ProxyRequest;
						if (subRequest == null) {
							throw new ArgumentException("_request.SubRequest");
						}
						if (subRequest.IsVideo) {
							channel.DetachFrameQueue(subRequest.IsAlternativeStream ? ChannelStreamTypes.VideoAdditional : ChannelStreamTypes.VideoPrimary, _id);
						} else {
							channel.DetachFrameQueue(subRequest.IsAlternativeStream ? ChannelStreamTypes.Resource0 : ChannelStreamTypes.Sound, _id);
						}
					}
				}
			}
			// The channel object itself is kept in the map for reuse by other processors.
			_queue = null;
		}

		#endregion

		protected override Exception _ValidateRequestSafe(ProxyServerStreamedRequest request) {
			return _requestValidator.ValidateProxyServerLiveStreamedRequest(request, ClientData);
		}
	}
}
