/*
 * Serves an authenticated "mobile" request by streaming video as JPEG frames, plus optional sound,
 * each wrapped in a MIME part header over a chunked HTTP response. The source is either a live
 * camera or archive playback. ProcessRequest drives the order: ParseInputParameters picks an
 * output resolution from the cached or default source size, Initialize wires an encoder and sound
 * into this request's _queue, and a loop dequeues and writes frames until stop, timeout, client
 * loss or end of archive. Release then runs in a finally block. Live encoders are shared between
 * requests through static dictionaries guarded by a lock on RealtimeEncoders, and an encoder that
 * loses its last subscriber is disposed after a 30-second delay unless a new request reuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using Common;
using TalroRel.FrameEncoders;

namespace TalroRel.RequestProcessors
{
    /// <summary>
    /// Процессор запроса, который возвращает видеоданные в виде JPEG-кадров (и звук) с MIME-заголовками.
    /// </summary>
    [
        RawRequestProcessorRegInfo(RequestProcessorType=typeof(MobileCommonVideoRequestProcessor), RequestName = "mobile",
            NeedAuth = true)
    ]
    class MobileCommonVideoRequestProcessor : CommonVideoChannelRequestProcessor
    {
        /// <summary>
        /// Shared across requests, keyed by camera id and then by EncoderSettings, so requests on
        /// one camera with equal settings reuse one encoder and each attach their own queue. Every
        /// access, including to StreamSwitchOffTimers, happens under a lock on this dictionary.
        /// </summary>
        private static readonly Dictionary<Guid, Dictionary<EncoderSettings, FrameEncoder>> RealtimeEncoders =
            new Dictionary<Guid, Dictionary<EncoderSettings, FrameEncoder>>();

        /// <summary>
        /// Last known source resolution per camera. ParseInputParameters seeds it with 240x180 and
        /// CheckFrameEncoder updates it once an encoder reports the real size, so later requests
        /// start from the real size. It is guarded by its own lock.
        /// </summary>
        private static readonly Dictionary<Guid, Tuple<int, int>> OriginalResolutions =
            new Dictionary<Guid, Tuple<int, int>>();

        /// <summary>
        /// An entry means delayed disposal is scheduled for that encoder. CreateRtFrameEncoder
        /// removes and stops the entry when the encoder is reused, and the timer callback does
        /// nothing if the entry is gone.
        /// </summary>
        private static readonly Dictionary<FrameEncoder, ProtectedTimer> StreamSwitchOffTimers =
            new Dictionary<FrameEncoder, ProtectedTimer>();

        private readonly IFrameDecodingService _frameDecodingService;
        
        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        
        private readonly GatewayRtChannelProvider _channelProvider;

        /// <summary>
        /// Per-request output queue holding encoded video frames and, when sound is on, raw sound
        /// frames. ProcessRequest waits on its handle and dequeues from it.
        /// </summary>
        private DependentAndSoundFrameQueue _queue = new DependentAndSoundFrameQueue(300, 20);
        /// <summary>
        /// Set to false after the first CheckFrameEncoder that returns true, so the resolution
        /// check runs on each frame only until it succeeds once.
        /// </summary>
        private volatile bool _needCheckFrameEncoder = true;

        /// <summary>
        /// Output size chosen by GetNearestGatewayResolution from the requested size and the known
        /// source size; its Type selects the encoder key.
        /// </summary>
        private GatewayResolution _gatewayResolution;

        /// <summary>
        /// Resolution type plus stream type; used as the key into a camera's encoder map, so it
        /// must match the key this request's encoder was stored under.
        /// </summary>
        private EncoderSettings _gatewayEncoderSettings;

        /// <summary>
        /// Assumed source size until an encoder reports the real one.
        /// </summary>
        private const int DefaultResolutionX = 240; 
        private const int DefaultResolutionY = 180;

        // Ограничение кол-ва фреймов по времени в ожидании очереди
        private const int MaxFrameWaitCount = 10;
        /// <summary>
        /// Milliseconds per wait. After 10 consecutive timed-out waits with no frame, about 15
        /// seconds, the loop gives up; any dequeued frame resets the count.
        /// </summary>
        private const int OneFrameWaitTimeout = 1500;

        /// <summary>
        /// Archive mode only: a private encoder per request, fed by
        /// FrameCameFromArchiveFrameChannel and replaced by ChangeArchiveFrameEncoder when the
        /// resolution type changes.
        /// </summary>
        private ArchiveFrameEncoder _archiveFrameEncoder;
        private ArchivePlayer _archiveProvider;

        /// <summary>
        /// Format of whichever stream, main or alternative, ParseInputParameters selected; passed
        /// into every GetNearestGatewayResolution call.
        /// </summary>
        private VideoStreamFormats _streamFormat;

        /// <summary>
        /// Target format for sound sent to the client. When the "sound" parameter is absent it
        /// keeps the enum's default value, and GetFrameBytes falls back to the source format only
        /// when it equals Undefined.
        /// </summary>
        private FrameEncodingFormats _soundFormat;

        private bool _fullscreenMode;

        /// <summary>
        /// True only when streamtype is "mainvideo"; this forces the main stream's rotation and
        /// format and StreamTypes.Main in the encoder key.
        /// </summary>
        private bool _isForceUseMainStreamType;

        private bool _endOfArchive; // Выставляется в true, когда в JPEG-поток будет отправлен последний кадр архива

        private readonly SoundFrameConverter _soundFrameConverter;

        /// <summary>
        /// Only true, parsed from withcontenttype, sets a JPEG Content-Type on the response.
        /// </summary>
        private bool _withContentType;

        /// <summary>
        /// A sound converter is created per request here and disposed in Release.
        /// </summary>
        public MobileCommonVideoRequestProcessor(RequestValidator requestValidator, 
            IAuthorizator authorizator, IFrameDecodingService frameDecodingService,
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric, IChannelsConfigReader channelsConfigReader, GatewayRtChannelProvider channelProvider)
            : base(requestValidator, authorizator, channelsConfigReader)
        {
            _frameDecodingService = frameDecodingService;
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _channelProvider = channelProvider;
            _soundFrameConverter = frameDecodingService.CreateSoundFrameConverter();
        }

        /// <summary>
        /// Enables chunked transfer and adds no-cache headers. An unparsable withcontenttype value
        /// is only logged and leaves the flag false, unlike the parameters in ParseInputParameters,
        /// which send an error and end the request.
        /// </summary>
        protected override void AfterConstruct()
        {
            Response.SendChunked = true;
            if (RequestParams.ContainsKey("withcontenttype"))
            {
                try
                {
                    _withContentType = bool.Parse(RequestParams["withcontenttype"]);
                }
                catch
                {
                    Log("Parsing \"withcontenttype\" parameter is failed");
                }
            }
            if (_withContentType)
            {
                Response.ContentType = WebContentTypes.Jpeg;
            }
            // These three headers together forbid caching by HTTP/1.1 and HTTP/1.0 clients and
            // proxies; the Expires date lies in the past so the response counts as already stale.
            Response.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
            Response.AddHeader("Pragma", "no-cache");
            Response.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
        }

        /// <summary>
        /// Needs ParseInputParameters to have succeeded first, since both paths read
        /// _gatewayResolution, _gatewayEncoderSettings and the parsed fps and rotation.
        /// </summary>
        protected void Initialize()
        {
            if (_isArchiveMode)
            {
                InitArchive();
                return;
            }

            InitRealtime();

        }

        private void InitArchive()
        {
            // The player reads the channel's archive from _archiveStartTime, and the callback
            // forwards each frame to FrameCameFromArchiveFrameChannel.
            _archiveProvider = new ArchivePlayer(_archiveFramesReceiverFabric, ExistentRealtimeCameraChannelId, CurrentUser, null, false);

            _archiveProvider.SetReadCallback((sourceId, frameWithId) => FrameCameFromArchiveFrameChannel(frameWithId));
            _archiveProvider.Play(_isForward, _archiveSpeed, true, NeedPlaySound, 0, _archiveStartTime, !_isForward || _archiveSpeed >= 2,
                false, false, SearchTypes.None);
            // Creates this request's first archive encoder at the resolution chosen during parsing
            // and attaches _queue to it.
            ChangeArchiveFrameEncoder();
        }

        private void InitRealtime()
        {
            // Sizes the queue's video capacity from the PTZ flag and the requested fps.
            _queue.MaxVideoSize = FrameEncoder.GetCameraQueueMaxSize(SecChannel.IsPTZ, _fps, 1);
            // Reuses or creates the shared encoder for this camera and settings and attaches
            // _queue to it.
            GetRealTimeFrameEncoder();

            // Sound comes straight from the camera channel's main sound stream into the same
            // _queue, bypassing the encoder; it is skipped for single-frame requests.
            if (NeedPlaySound && !_oneFrameOnly)
            {
                _channelProvider.FindRealTimeCameraChannelForUser(CameraId, CurrentUser).AttachFrameQueue(ChannelStreamTypes.MainSound, FramesQueueId, _queue);
            }
        }

        /// <summary>
        /// Creates the camera's encoder map on first use. The encoder returned by
        /// CreateRtFrameEncoder is not kept here, because this request finds it again through
        /// _gatewayEncoderSettings.
        /// </summary>
        private void GetRealTimeFrameEncoder()
        {
            lock (RealtimeEncoders)
            {
                Dictionary<EncoderSettings, FrameEncoder> resolutionToEncoderMap;
                if (!RealtimeEncoders.TryGetValue(CameraId, out resolutionToEncoderMap))
                {
                    resolutionToEncoderMap = new Dictionary<EncoderSettings, FrameEncoder>();
                    RealtimeEncoders.Add(CameraId, resolutionToEncoderMap);
                }
                CreateRtFrameEncoder(resolutionToEncoderMap);
            }
        }

        /// <summary>
        /// Both callers hold the RealtimeEncoders lock. If no encoder exists for the current
        /// settings, one is created and stored. If one exists with a pending switch-off timer, the
        /// timer is cancelled so the encoder survives. If the encoder found or made is no longer
        /// alive, it is disposed and replaced in the map. In every case this request's queue is
        /// attached at the end. A Custom resolution type turns on forced stretching.
        /// </summary>
        private FrameEncoder CreateRtFrameEncoder(Dictionary<EncoderSettings, FrameEncoder> resolutionToEncoderMap)
        {
            FrameEncoder frameEncoder;
            bool isForcedStretchOption = _gatewayResolution.Type == ResolutionTypes.Custom;
            // пересоздание кодера нужно только в случае, когда битрейт исходного видео или параметры перекодирования отличаются от прошлых
            if (!resolutionToEncoderMap.TryGetValue(_gatewayEncoderSettings, out frameEncoder)) // если старый кодер был удален, то создаем новый
            {
                RealTimeCameraChannel cameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(CameraId, CurrentUser);
                frameEncoder = new RtFrameEncoder(_frameDecodingService, cameraChannel,
                    _gatewayResolution.Width, _gatewayResolution.Height, _gatewayResolution.FpsLimit, _gatewayResolution.UsePFrames || _fullscreenMode,
                    isForcedStretchOption, _rotationMode, SecChannel.IsPTZ, _isForceUseMainStreamType);
                resolutionToEncoderMap[_gatewayEncoderSettings] = frameEncoder;
            }
            else if (StreamSwitchOffTimers.ContainsKey(frameEncoder))
            {
                // The timer is taken out of the dictionary before being stopped, so a callback
                // that still fires sees no entry and returns.
                ProtectedTimer timer = StreamSwitchOffTimers[frameEncoder];
                StreamSwitchOffTimers.Remove(frameEncoder);
                if (timer != null)
                {
                    timer.Stop();
                }
            }
            // This also covers an encoder found in the map whose stream has died, so a reused key
            // never hands out a dead encoder.
            if (!frameEncoder.IsAlive)
            {
                frameEncoder.Dispose();
                RealTimeCameraChannel cameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(CameraId, CurrentUser);
                frameEncoder = new RtFrameEncoder(_frameDecodingService, cameraChannel,
                    _gatewayResolution.Width, _gatewayResolution.Height, _gatewayResolution.FpsLimit, _gatewayResolution.UsePFrames || _fullscreenMode,
                    isForcedStretchOption, _rotationMode, SecChannel.IsPTZ, _isForceUseMainStreamType);
                resolutionToEncoderMap[_gatewayEncoderSettings] = frameEncoder;
            }

            // The shared encoder delivers frames at this request's fps and fullscreen choice into
            // this request's queue.
            frameEncoder.AttachFrameQueue(FramesQueueId, _queue, _fps, _fullscreenMode);
            return frameEncoder;
        }

        /// <summary>
        /// Runs as the archive player's read callback. Video frames go through the encoder's source
        /// queue for transcoding, while sound frames go directly into _queue. Each frame is copied
        /// before being enqueued. Exceptions are logged rather than thrown back into the player.
        /// </summary>
        private void FrameCameFromArchiveFrameChannel(ArchiveFrameData frameWithId)
        {
            try
            {
                // The end-of-archive marker only sets a flag. ProcessRequest finishes later, once
                // both the encoder input queue and _queue have drained.
                if (frameWithId.EnqOfArchive != null)
                {
                    _endOfArchive = true;
                    // посылаем в кодер фрейм доливки
                    if (frameWithId.frame != null)
                    {
                        _archiveFrameEncoder.VideoSourceQueue.Enqueue(frameWithId.frame.GetCopy());
                    }
                }
                if (frameWithId.frame != null)
                {
                    if (frameWithId.frame.FrameWrapper.IsVideoFrame())
                    {
                        _archiveFrameEncoder.VideoSourceQueue.Enqueue(frameWithId.frame.GetCopy());
                    }
                    else if (frameWithId.frame.FrameWrapper.IsSoundFrame())
                    {
                        _queue.Enqueue(frameWithId.frame.GetCopy());
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex,"Error in recieving frames from archive");
            }
        }

        /// <summary>
        /// Returns true once the encoder setup matches the real source size, or false so the check
        /// is retried on the next frame. For example, with the cache at the default 240x180 and the
        /// shared encoder reporting 1280x720, the cache becomes 1280x720 and the nearest resolution
        /// is recomputed. If its type or the stream type changed, new settings and a new encoder
        /// are made, and the old encoder is removed from the map and then detached and disposed
        /// after the lock is released.
        /// </summary>
        private bool CheckFrameEncoder()
        {
            if (_isArchiveMode)
            {
                return CheckArchiveFrameEncoder();
            }

            Tuple<int, int> encoderResolution;
            lock (OriginalResolutions)
            {
                if (!OriginalResolutions.TryGetValue(CameraId, out encoderResolution))
                    return false;
            }

            FrameEncoder sourceEncoder = null;
            FrameEncoder deletingEncoder = null;
            EncoderSettings encoderSettingsForDelete = null;

            lock (RealtimeEncoders)
            {
                Dictionary<EncoderSettings, FrameEncoder> resolutionToEncoderMap;
                if (RealtimeEncoders.TryGetValue(CameraId, out resolutionToEncoderMap))
                {
                    if (!resolutionToEncoderMap.TryGetValue(_gatewayEncoderSettings, out sourceEncoder))
                    {
                        return false;
                    }

                    // A zero width or height means the encoder has not learned the source size
                    // yet.
                    if (sourceEncoder.OriginalResolutionX * sourceEncoder.OriginalResolutionY == 0)
                        return false; // проверку рассмотрения не проходим

                    // Source matches the cached size, so the current encoder and settings stand.
                    if (sourceEncoder.OriginalResolutionX == encoderResolution.Item1 &&
                        sourceEncoder.OriginalResolutionY == encoderResolution.Item2)
                    {
                        return true;
                    }

                    // The cache is updated even when the encoder is kept, so later requests on
                    // this camera start from the real size.
                    var originalResolution = new Tuple<int, int>(sourceEncoder.OriginalResolutionX,
                        sourceEncoder.OriginalResolutionY);
                    lock (OriginalResolutions)
                    {
                        OriginalResolutions[CameraId] = originalResolution;
                    }

                    // Rebuilt from the current settings before they are replaced below; this value
                    // is the key later removed from the map.
                    encoderSettingsForDelete = new EncoderSettings(_gatewayEncoderSettings.ResolutionType,
                        _gatewayEncoderSettings.StreamType);

                    // Stream type here comes only from _isForceUseMainStreamType, not from whether
                    // the channel uses its alternative stream.
                    _gatewayResolution = Common.GetNearestGatewayResolution(_requestedResolutionX,
                        _requestedResolutionY, originalResolution.Item1, originalResolution.Item2, _fullscreenMode,
                        _streamFormat);
                    var streamType = _isForceUseMainStreamType ? StreamTypes.Main : StreamTypes.Alternative;
                    if (_gatewayEncoderSettings.ResolutionType != _gatewayResolution.Type // если изменилось что-то такое, что требует пересоздать кодер то пересоздаем
                        || _gatewayEncoderSettings.StreamType != streamType)
                    {
                        _gatewayEncoderSettings = new EncoderSettings(_gatewayResolution.Type, streamType);

                        // The new encoder is attached to this request's queue before the old one
                        // is detached. CreateRtFrameEncoder returns the new encoder, which this
                        // request uses from now on; the instance actually disposed below is
                        // sourceEncoder.
                        deletingEncoder = CreateRtFrameEncoder(resolutionToEncoderMap);
                    }
                    // With a Custom type, output is set to exactly the source size on the encoder
                    // now in use: the new one if one was created, otherwise the existing shared
                    // one.
                    if (_gatewayResolution.Type == ResolutionTypes.Custom)
                    {
                        FrameEncoder activeEncoder = deletingEncoder ?? sourceEncoder;
                        activeEncoder.ResolutionX = originalResolution.Item1;
                        activeEncoder.ResolutionY = originalResolution.Item2;
                    }
                }

                if (deletingEncoder != null)
                {
                    resolutionToEncoderMap.Remove(encoderSettingsForDelete);
                    if (resolutionToEncoderMap.Count == 0)
                    {
                        RealtimeEncoders.Remove(CameraId);
                    }
                }
            }

            // Runs after the lock is released. Every queue attached to the old encoder is detached
            // from the camera channel by the encoder's Id before it is disposed.
            if (deletingEncoder != null)
            {
                RealTimeCameraChannel cameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(ExistentRealtimeCameraChannelId, CurrentUser);
                if (cameraChannel != null)
                {
                    cameraChannel.FullDetachFrameQueue(sourceEncoder.Id);
                }
                sourceEncoder.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Archive counterpart with no sharing and no cache: recomputes the gateway resolution from
        /// this request's encoder and keeps the stream type. The encoder is replaced only when the
        /// resolution type changes; for example, a type change from a preset size to Custom creates
        /// a new encoder.
        /// </summary>
        private bool CheckArchiveFrameEncoder()
        {
            if (_archiveFrameEncoder.OriginalResolutionX * _archiveFrameEncoder.OriginalResolutionY == 0)
                return false; // проверку рассмотрения не проходим

            var originalResolution = new Tuple<int, int>(_archiveFrameEncoder.OriginalResolutionX,
                _archiveFrameEncoder.OriginalResolutionY);

            var oldResulutionType = _gatewayResolution.Type;

            _gatewayResolution = Common.GetNearestGatewayResolution(_requestedResolutionX,
                _requestedResolutionY, originalResolution.Item1, originalResolution.Item2, _fullscreenMode,
                _streamFormat);

            _gatewayEncoderSettings = new EncoderSettings(_gatewayResolution.Type,
                    _gatewayEncoderSettings.StreamType);

            // _gatewayResolution has already been updated above, so the replacement encoder is
            // built at the new size.
            if (_gatewayResolution.Type != oldResulutionType)
            {
                ChangeArchiveFrameEncoder();
            }
            if (_gatewayResolution.Type == ResolutionTypes.Custom)
            {
                _archiveFrameEncoder.ResolutionX = _archiveFrameEncoder.OriginalResolutionX;
                _archiveFrameEncoder.ResolutionY = _archiveFrameEncoder.OriginalResolutionY;
            }
            return true;
        }

        /// <summary>
        /// The new encoder is attached to _queue before the old one is detached and disposed, so
        /// _queue is never left without an attached encoder during the swap. On the first call
        /// there is no old encoder.
        /// </summary>
        private void ChangeArchiveFrameEncoder()
        {
            var frameEncoder = new ArchiveFrameEncoder(_frameDecodingService, _gatewayResolution.Width, _gatewayResolution.Height,
                _gatewayResolution.FpsLimit, _gatewayResolution.UsePFrames, true,
                _rotationMode, false);

            // Unlike the realtime encoder, this one takes the fps and fullscreen values only here,
            // when the queue is attached.
            frameEncoder.AttachFrameQueue(FramesQueueId, _queue, _fps, _fullscreenMode);
            if (_archiveFrameEncoder != null)
            {
                _archiveFrameEncoder.DetachFrameQueue(FramesQueueId);
                _archiveFrameEncoder.Dispose();
            }
            _archiveFrameEncoder = frameEncoder;
        }

        /// <summary>
        /// Called from ProcessRequest's finally block, so it also runs after early returns when
        /// parsing failed; hence the null checks.
        /// </summary>
        protected void Release()
        {
            if (_isArchiveMode)
            {
                if (_archiveProvider != null)
                {
                    _archiveProvider.Stop();
                    _archiveProvider.Dispose();
                    _archiveProvider = null;
                }
                if (_archiveFrameEncoder != null)
                {
                    _archiveFrameEncoder.Dispose();
                    _archiveFrameEncoder = null;
                }
            }
            else
            {
                // Null only if parsing stopped before settings were chosen. Freeing may leave the
                // shared encoder running for other requests or schedule its delayed disposal.
                if (_gatewayEncoderSettings != null)
                    FreeRealtimeFrameEncoder(_gatewayEncoderSettings);

                if (NeedPlaySound)
                {
                    _channelProvider.FindRealTimeCameraChannelForUser(ExistentRealtimeCameraChannelId, CurrentUser).DetachFrameQueue(ChannelStreamTypes.MainSound, FramesQueueId);
                }
            }

            // _queue is nulled after disposal, so it cannot be used after Release.
            _queue.Dispose();
            _queue = null;
            _soundFrameConverter.Dispose();
        }

        /// <summary>
        /// Detaches this request's queue from the shared encoder. The encoder goes on to disposal
        /// only if it had subscribers before the detach and has none after, meaning this request
        /// was the last one. When Stop is set, for example after a single-frame request, the
        /// encoder is removed and disposed at once. Otherwise a 30-second timer defers disposal so
        /// a request with the same settings can reuse it.
        /// </summary>
        private void FreeRealtimeFrameEncoder(EncoderSettings gatewayResolutionType)
        {
            FrameEncoder deletingEncoder = null;
            lock (RealtimeEncoders)
            {
                Dictionary<EncoderSettings, FrameEncoder> resolutionToEncoderMap;
                if (!RealtimeEncoders.TryGetValue(CameraId, out resolutionToEncoderMap))
                {
                    return;
                }

                FrameEncoder frameEncoder;
                if (!resolutionToEncoderMap.TryGetValue(gatewayResolutionType, out frameEncoder))
                {
                    Console.WriteLine(DateTime.Now.ToLongTimeString() + "Не нашли енкодер!!!");
                    Log("Не нашли енкодер!!!");
                    return;
                }

                // Captured before detaching. An encoder that already had no subscribers returns
                // early instead of being scheduled again.
                bool needFrameEncoderRelease = (frameEncoder.CountSubscribers != 0);
                frameEncoder.DetachFrameQueue(FramesQueueId);

                // Another request is still attached, so the encoder stays.
                if (!needFrameEncoderRelease ||frameEncoder.CountSubscribers!=0)
                    return;

                if(Stop)
                {
                    resolutionToEncoderMap.Remove(gatewayResolutionType);
                    if (resolutionToEncoderMap.Count == 0)
                    {
                        RealtimeEncoders.Remove(CameraId);
                    }
                    deletingEncoder = frameEncoder;
                }
                else
                {
                    // One timer per encoder: if disposal is already scheduled, the existing timer
                    // is left running.
                    if (!StreamSwitchOffTimers.ContainsKey(frameEncoder))
                    {
                        var timer = new ProtectedTimer("FrameEncoderSwitchOff", () =>
                                                                                    {
                                                                                        DeleteFrameEncoderDelayedOperation
                                                                                            (gatewayResolutionType,
                                                                                             ref frameEncoder,
                                                                                             resolutionToEncoderMap);
                                                                                    });
                        StreamSwitchOffTimers.Add(frameEncoder, timer);
                        // Grace period of 30000 ms, or 30 seconds.
                        timer.Start(30000);
                    }
                }
            }
            if (deletingEncoder != null)
            {
                RealTimeCameraChannel cameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(ExistentRealtimeCameraChannelId, CurrentUser);
                if (cameraChannel != null)
                {
                    cameraChannel.FullDetachFrameQueue(deletingEncoder.Id);
                }
                deletingEncoder.Dispose();
            }
        }

        /// <summary>
        /// Timer callback. Under the lock it proceeds only if its timer entry still exists, meaning
        /// it was not cancelled by reuse, and nobody has subscribed since. It then drops the timer
        /// entry and the map entry, and removes the camera's map when it is empty. Detaching and
        /// disposal happen after the lock is released. Errors are logged instead of thrown.
        /// </summary>
        private void DeleteFrameEncoderDelayedOperation(EncoderSettings gatewayResolutionType,ref FrameEncoder frameEncoder,
            Dictionary<EncoderSettings, FrameEncoder> resolutionToEncoderMap)
        {
            try
            {
                lock (RealtimeEncoders)
                {
                    // Either condition means the encoder was reused during the grace period, so it
                    // must stay alive.
                    if (!StreamSwitchOffTimers.ContainsKey(frameEncoder) || frameEncoder.CountSubscribers != 0)
                    {
                        return;
                    }
                    StreamSwitchOffTimers.Remove(frameEncoder);

                    resolutionToEncoderMap.Remove(gatewayResolutionType);
                    if (resolutionToEncoderMap.Count == 0)
                    {
                        RealtimeEncoders.Remove(CameraId);
                    }
                }

                RealTimeCameraChannel cameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(ExistentRealtimeCameraChannelId, CurrentUser);
                if (cameraChannel != null)
                {
                    cameraChannel.FullDetachFrameQueue(frameEncoder.Id);
                }
                frameEncoder.Dispose();
                frameEncoder = null;
            }
            catch (Exception ex)
            {
                Log(ex, string.Empty);
            }
        }

        /// <summary>
        /// Order matters. Camera id and channel parameters come first, and archive parameters are
        /// parsed only in archive mode. A bad fps, resolution or oneframeonly value sends an error
        /// and returns false. Access is checked only after all parameters are parsed. The last
        /// steps choose the stream and the initial gateway resolution from the cached or default
        /// source size.
        /// </summary>
        private bool ParseInputParameters()
        {
            if (!ParseCameraId())
                return false;

            if (!ParseCommonRealtimeChannelParams())
                return false;
            ParseArchiveMode();
            if (_isArchiveMode && !ParseArchiveParams())
            {
                return false;
            }

            // When "sound" is given the default is G711U. soundformat is matched
            // case-insensitively against pcm, g711u, g711a and aac, and any other value keeps
            // G711U.
            if (RequestParams.ContainsKey("sound"))
            {
                _soundFormat=FrameEncodingFormats.G711U;
                if (RequestParams.ContainsKey("soundformat"))
                {
                    string soundformat=RequestParams["soundformat"];
                    if (soundformat.ToLowerInvariant() == "pcm")
                    {
                        _soundFormat = FrameEncodingFormats.PCM;
                    }
                    else if(soundformat.ToLowerInvariant() == "g711u")
                    {
                        _soundFormat = FrameEncodingFormats.G711U;
                    }
                    else if (soundformat.ToLowerInvariant() == "g711a")
                    {
                        _soundFormat = FrameEncodingFormats.G711A;
                    }
                    else if (soundformat.ToLowerInvariant() == "aac")
                    {
                        _soundFormat = FrameEncodingFormats.AAC;
                    }
                }
            }

            if (RequestParams.ContainsKey("fps"))
            {
                try
                {
                    _fps = int.Parse(RequestParams["fps"]);
                }
                catch
                {
                    LogAndSendError("Parsing \"fps\" parameter is failed");
                    return false;
                }
            }


            if (RequestParams.ContainsKey("resolutionx"))
            {
                try
                {
                    _requestedResolutionX = int.Parse(RequestParams["resolutionx"]);
                }
                catch
                {
                    LogAndSendError("Parsing \"resolutionX\" parameter is failed");
                    return false;
                }
            }

            if (RequestParams.ContainsKey("resolutiony"))
            {
                try
                {
                    _requestedResolutionY = int.Parse(RequestParams["resolutiony"]);
                }
                catch
                {
                    LogAndSendError("Parsing \"resolutionY\" parameter is failed");
                    return false;
                }
            }
            
            if(RequestParams.ContainsKey("fullscreen"))
            {
                // Only the exact string "on" enables fullscreen; the comparison is case-sensitive,
                // so "ON" leaves it off.
                _fullscreenMode = string.Compare(RequestParams["fullscreen"], "on",
                                                     StringComparison.InvariantCulture) == 0;
            }
            if(RequestParams.ContainsKey("streamtype"))
            {
                // The value is lower-cased first, so "MainVideo" also forces the main stream.
                _isForceUseMainStreamType = string.Compare(RequestParams["streamtype"].ToLowerInvariant(), "mainvideo",
                                                     StringComparison.InvariantCulture) == 0;
            }

            if (RequestParams.ContainsKey("oneframeonly"))
            {
                try
                {
                    _oneFrameOnly = bool.Parse(RequestParams["oneframeonly"]);
                }
                catch
                {
                    LogAndSendError("Parsing \"OneFrameOnly\" parameter is failed");
                    return false;
                }
            }

            if (!CheckAccess())
                return false;

            ParseSound();

            // The alternative stream's rotation and format are used only for live requests on
            // channels that use it and when the main stream is not forced; archive requests always
            // use the main stream's settings.
            if (!_isArchiveMode && SecChannel.UseAlternativeStream && !_isForceUseMainStreamType)
            {
                _rotationMode = SecChannel.AltStreamRotationMode;
                _streamFormat = SecChannel.AlternativeStreamSettings.StreamFormat;
            }
            else
            {
                _rotationMode = SecChannel.MainStreamRotationMode;
                _streamFormat = SecChannel.MainStreamSettings.StreamFormat;
            }
            Tuple<int, int> encoderResolution;
            // The first request for a camera seeds the cache. For example, a 320x240 request on a
            // camera never seen before is matched against 240x180 until CheckFrameEncoder learns
            // the real size.
            lock (OriginalResolutions)
            {
                if (!OriginalResolutions.TryGetValue(CameraId, out encoderResolution))
                {
                    encoderResolution = new Tuple<int, int>(DefaultResolutionX, DefaultResolutionY);// 240*180 - разрешение изображения на входе по умолчанию. Изменится когда придет первый кадр.
                    OriginalResolutions[CameraId] = encoderResolution;
                }
            }

            _gatewayResolution = Common.GetNearestGatewayResolution(_requestedResolutionX, _requestedResolutionY,
                encoderResolution.Item1, encoderResolution.Item2, _fullscreenMode, _streamFormat);
            
            // Along with the resolution type, this forms the key used by GetRealTimeFrameEncoder,
            // CheckFrameEncoder and FreeRealtimeFrameEncoder.
            var streamType = _isForceUseMainStreamType ? StreamTypes.Main : StreamTypes.Alternative;
            _gatewayEncoderSettings = new EncoderSettings(_gatewayResolution.Type, streamType);
            
            ParseIsLocalRequest();
            return true;
        }

        /// <summary>
        /// Entry point. Any early return or exception still reaches Release through the finally
        /// block.
        /// </summary>
        public override void ProcessRequest()
        {
            try
            {
                // No request body is read, so the input stream is closed up front.
                Request.InputStream.Close();

                if (!CheckRam())
                {
                    return;
                }

                if (!ParseInputParameters())
                    return;

                Initialize();

                // The second argument depends on whether the request is local.
                using (var responseStream = new ChunkedWriter(Response.OutputStream, IsLocalRequest ? 1 : 3, 0))
                {
                    var newFrameEvent = _queue.GetWaitHandle();
                    int attempt = 0;
                    while (!Stop)
                    {
                        // A timeout only counts toward the limit; the code still falls through to
                        // Dequeue, which may then return null.
                        if (!newFrameEvent.WaitOne(OneFrameWaitTimeout))
                        {
                            attempt++;
                            if (attempt >= MaxFrameWaitCount)
                                break;
                        }

                        using (var fr = _queue.Dequeue())
                        {
                            // The check runs only when a frame arrived, and is retried on each
                            // frame until it returns true.
                            if (_needCheckFrameEncoder && fr != null)
                            {
                                if(CheckFrameEncoder())
                                    _needCheckFrameEncoder = false;
                            }
                            if (fr != null)
                            {
                                attempt = 0;
                                using (var data = GetFrameBytes(fr))
                                {
                                    if (_oneFrameOnly) // Если запрос на одно изображение (oneframeonly) обработать только одно изображение и таки разорвать цикл
                                    {
                                        Stop = true;
                                        responseStream.Write(data.Buffer, data.Offset, data.Length, false);
                                        break;
                                    }

                                    if (!responseStream.Write(data.Buffer, data.Offset, data.Length, false))
                                        break; // Если запись кидает клиента, разрываем цикл и корректно вызываем Release()
                                    // While frames are flowing, the end-of-archive test is
                                    // skipped; it is reached only when Dequeue returned null.
                                    continue;
                                }
                            }

                            // _endOfArchive is never set in live mode, so the short-circuit keeps
                            // _archiveFrameEncoder, which is null there, from being read. In
                            // archive mode the stream ends once the marker has arrived and both
                            // queues are empty.
                            if (_endOfArchive 
                                && !_archiveFrameEncoder.VideoSourceQueue.HasData 
                                && !_queue.HasData)
                            {
                                var data = DumpString("End of archive"); // посылаем сигнал об окончании архива
                                responseStream.Write(data, 0, data.Length, false);
                                break;
                            }
                        }
                    }
                }

            }
            catch (HttpListenerException)
            {
                Log("BeginWrite HttpListenerException.");
            }
            catch (NullReferenceException)
            {
                Log("BeginWrite NullReferenceException.");
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
            finally
            {
                // Frees encoders, sound attachments and the queue, whichever way the loop or the
                // request ended.
                Release();                
            }
        }

        /// <summary>
        /// Prefixes each frame with a MIME part header carrying its length and timestamp. Sound is
        /// converted to _soundFormat and labelled "audio, " plus the upper-cased format name, or
        /// the source format's name when the target is Undefined. Video is sent as its undecoded
        /// data under image/jpeg. For example, a 5000-byte JPEG with an h-byte header becomes one
        /// buffer of h+5000 bytes with the header first.
        /// </summary>
        private IReferencedBytes GetFrameBytes(FrameRef frame)
        {
            IReferencedBytes frameData = frame.FrameWrapper.UndecodedRefData;

            if (frame.FrameWrapper.IsSoundFrame())
            {
                frameData = _soundFrameConverter.ConvertSoundFragment(frame, _soundFormat);
                string mimeType = _soundFormat == FrameEncodingFormats.Undefined ? frame.FrameWrapper.EncodingFormat.ToString().ToUpper() : _soundFormat.ToString().ToUpper();
                byte[] dataHeader = MimeHelper.GetMimeHeader("audio, " + mimeType, frameData.Length, frame.FrameWrapper.TimeStamp);
                byte[] dataWithHeader = new byte[dataHeader.Length + frameData.Length];
                Buffer.BlockCopy(dataHeader, 0, dataWithHeader, 0, dataHeader.Length);
                Buffer.BlockCopy(frameData.Buffer, frameData.Offset, dataWithHeader, dataHeader.Length, frameData.Length);
                return new ReferencedBytes(dataWithHeader);
            }
            var mime = MimeHelper.GetMimeHeader("image/jpeg", frameData.Length, frame.FrameWrapper.TimeStamp);
            var imageWithHeader = new byte[mime.Length + frameData.Length];
            Buffer.BlockCopy(mime, 0, imageWithHeader, 0, mime.Length);
            Buffer.BlockCopy(frameData.Buffer, frameData.Offset, imageWithHeader, mime.Length, frameData.Length);
            return new ReferencedBytes(imageWithHeader);
        }
    }
}
