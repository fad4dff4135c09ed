/*
 * Serves one video frame per HTTP request for a camera channel, either live or from the archive.
 * Encoders and archive sessions are shared in static maps so that a client polling frame after
 * frame can reuse them. ProcessRequest parses parameters, Initialize finds or creates the shared
 * encoder or session under a lock, then one frame is awaited and written, and Release runs in a
 * finally block. Release either frees at once or schedules a delayed switch-off, which a later
 * matching request cancels by taking the timer out of its map. ArchiveSession feeds archive frames
 * through an encoder into the queue that requests read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Component;
using Gardalor.Config;
using TalroRel.FrameEncoders;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using System.Threading;
using Localization;

namespace TalroRel.RequestProcessors
{
    #region Request processor

    /// <summary>
    /// Each request either attaches its own queue to a shared live encoder or reads from a shared
    /// archive session, so all mutable shared state lives in the static dictionaries below and is
    /// touched only under locks on them.
    /// </summary>
    [RawRequestProcessorRegInfo(RequestName = "site", NeedAuth = true, RequestProcessorType = typeof(SiteVideoRequestProcessor))]
    internal class SiteVideoRequestProcessor : CommonVideoChannelRequestProcessor
    {
        #region Consts

        /// <summary>
        /// Milliseconds given to the chunked writer for sending the frame.
        /// </summary>
        private const int WaitAllTimeout = 5000;
        /// <summary>
        /// Milliseconds to wait for a frame; also the delay before an unused archive session is
        /// switched off.
        /// </summary>
        private const int WaitForFrames = 15 * 1000;

        #endregion

        #region Dependencies

        private readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly GatewayRtChannelProvider _channelProvider;

        #endregion

        #region Static variables

        /// <summary>
        /// Pending switch-off per live encoder; an entry exists only while the encoder has no
        /// subscribers and is waiting to be released. Guarded by the RealtimeEncoders lock.
        /// </summary>
        private static readonly Dictionary<FrameEncoder, DelayedOperation> RtStreamsSwitchOffTimers = new Dictionary<FrameEncoder, DelayedOperation>();
        /// <summary>
        /// Live encoders by channel id, then by the packed resolution key from
        /// GetHashCodeForEncoder. An inner map is removed once it becomes empty.
        /// </summary>
        private static readonly Dictionary<Guid, Dictionary<int, FrameEncoder>> RealtimeEncoders = new Dictionary<Guid, Dictionary<int, FrameEncoder>>();
        /// <summary>
        /// Archive sessions by the id handed to clients in the SessionId response header. Guarded
        /// by its own lock, which also covers ArchiveSwitchOffTimers.
        /// </summary>
        public static readonly Dictionary<Guid, ArchiveSession> ArchiveSessions = new Dictionary<Guid, ArchiveSession>();
        private static readonly Dictionary<ArchiveSession, DelayedOperation> ArchiveSwitchOffTimers = new Dictionary<ArchiveSession, DelayedOperation>();
        #endregion

        #region Private members

        /// <summary>
        /// This request's own live queue, attached to the shared encoder under FramesQueueId and
        /// disposed in Release.
        /// </summary>
        private DependentAndSoundFrameQueue _realtimeQueue;
        /// <summary>
        /// Empty means no archive session yet; set from the sessionid parameter or by InitArchive.
        /// </summary>
        private Guid _sessionId = Guid.Empty;
        /// <summary>
        /// Part of the encoder key, so a main-stream request never shares an encoder with other
        /// requests at the same resolution.
        /// </summary>
        private bool _isForceUseMainStreamType;

        #endregion

        #region Life cycle

        public SiteVideoRequestProcessor(
            IRequestValidator requestValidator,
            IAuthorizator authorizator,
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric,
            IFrameDecodingService frameDecodingService,
            IChannelsConfigReader channelsConfigReader,
            GatewayRtChannelProvider channelProvider)
            : base(requestValidator, authorizator, channelsConfigReader)
        {
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _frameDecodingService = frameDecodingService;
            _channelProvider = channelProvider;
        }
        #endregion

        #region RequestProcessing

        /// <summary>
        /// Any switch-off taken out of a map is aborted only after the map lock is released. Its
        /// callback would do nothing anyway, because it rechecks the map.
        /// </summary>
        protected void Initialize()
        {
            Statistic.MethodCalled("SiteVideo");

            DelayedOperation previousDelayedOperation = null;

            if (!_isArchiveMode)
            {
                InitRealtime(ref previousDelayedOperation);
            }
            else
            {
                InitArchive(ref previousDelayedOperation);
            }

            if (previousDelayedOperation != null)
                previousDelayedOperation.RequestAbort();
        }

        /// <summary>
        /// With no id, or with an id whose session has already been switched off, a new session is
        /// created under a new GUID. An existing session is reused, and its pending switch-off
        /// timer is handed back to the caller.
        /// </summary>
        private void InitArchive(ref DelayedOperation previousDelayedOperation)
        {
            // reuse old archive session
            if (_sessionId == Guid.Empty)
            {
                lock (ArchiveSessions)
                {
                    _sessionId = Guid.NewGuid();
                    ArchiveSessions.Add(_sessionId,
                        new ArchiveSession(_frameDecodingService,
                            _archiveFramesReceiverFabric,
                            CheckChannelAndDevice(),
                            _archiveStartTime,
                            _archiveSpeed,
                            _isForward,
                            _oneFrameOnly,
                            CurrentUser,
                            _requestedResolutionX,
                            _requestedResolutionY,
                            _fps,
                            _rotationMode));
                }
            }
            else
            {
                lock (ArchiveSessions)
                {
                    ArchiveSession value;
                    if (!ArchiveSessions.TryGetValue(_sessionId, out value))
                    {
                        _sessionId = Guid.NewGuid();
                        ArchiveSessions.Add(_sessionId,
                            new ArchiveSession(_frameDecodingService,
                                _archiveFramesReceiverFabric,
                                CheckChannelAndDevice(),
                                _archiveStartTime,
                                _archiveSpeed,
                                _isForward,
                                _oneFrameOnly,
                                CurrentUser,
                                _requestedResolutionX,
                                _requestedResolutionY,
                                _fps,
                                _rotationMode));
                    }
                    else
                    {
                        // Removing the timer from the map is what keeps the session alive; the
                        // timer callback returns early when its entry is gone.
                        if (ArchiveSwitchOffTimers.TryGetValue(value, out previousDelayedOperation))
                        {
                            ArchiveSwitchOffTimers.Remove(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds or creates the encoder for this channel, resolution and stream type, then attaches
        /// this request's queue. Reusing an encoder hands back its pending switch-off.
        /// </summary>
        private void InitRealtime(ref DelayedOperation previousDelayedOperation)
        {
            _realtimeQueue = new DependentAndSoundFrameQueue(1, 1) { IsClientServerQueue = true };

            lock (RealtimeEncoders)
            {
                Dictionary<int, FrameEncoder> resolutionToEncoderMap;
                if (!RealtimeEncoders.TryGetValue(CheckChannelAndDevice(), out resolutionToEncoderMap))
                {
                    resolutionToEncoderMap = new Dictionary<int, FrameEncoder>();
                    RealtimeEncoders.Add(CheckChannelAndDevice(), resolutionToEncoderMap);
                }


                // For example, 640 by 480 without the main-stream flag gives 480 << 16 | 640 =
                // 31457920.
                int resolutionHash = GetHashCodeForEncoder(_requestedResolutionX, _requestedResolutionY, _isForceUseMainStreamType);
                FrameEncoder frameEncoder;
                if (!resolutionToEncoderMap.TryGetValue(resolutionHash, out frameEncoder))
                {
                    GatewayServerBuilder builder;
                    if (!GatewayServerBuilder.TryGatewayServerBuilder(out builder))
                    {
                        // Creating an encoder needs the gateway settings for the fps limit and
                        // P-frame use.
                        throw new GardalorException("null reference gateway server builder, init realtime");
                    }

                    GatewaySettings settings = builder.Settings;
                    var realTimeCameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(CheckChannelAndDevice(), CurrentUser);
                    frameEncoder = new RtFrameEncoder(_frameDecodingService,
                        realTimeCameraChannel,
                        _requestedResolutionX,
                        _requestedResolutionY,
                        settings.FpsLimit.GetValueOrDefault(),
                        settings.UsePFrames,
                        false,
                        _rotationMode,
                        false,
                        _isForceUseMainStreamType);

                    resolutionToEncoderMap.Add(resolutionHash, frameEncoder);
                }
                else
                {
                    // reuse frame encoder
                    if (RtStreamsSwitchOffTimers.ContainsKey(frameEncoder))
                    {
                        previousDelayedOperation = RtStreamsSwitchOffTimers[frameEncoder];
                        RtStreamsSwitchOffTimers.Remove(frameEncoder);
                    }
                }

                // Attaching inside the lock means a switch-off callback waiting for the same lock
                // will see CountSubscribers above zero and keep the encoder.
                frameEncoder.AttachFrameQueue(FramesQueueId, _realtimeQueue, 0, true);
            }
        }

        /// <summary>
        /// Counterpart of Initialize, chosen by the same archive flag; runs in ProcessRequest's
        /// finally block even when Initialize or the wait throws.
        /// </summary>
        protected void Release()
        {
            if (!_isArchiveMode)
            {
                FreeRealtimeEncoder();

                _realtimeQueue.Dispose();
            }
            else
                FreeArchiveSession();
        }

        /// <summary>
        /// A session missing from the map needs no work. With _shouldReleaseOnlyWorkingSet the
        /// session is dropped and disposed at once; otherwise a single switch-off is scheduled for
        /// WaitForFrames ms, which a later InitArchive for the same id can cancel.
        /// </summary>
        private void FreeArchiveSession()
        {
            lock (ArchiveSessions)
            {
                ArchiveSession session;
                if (ArchiveSessions.TryGetValue(_sessionId, out session))
                {
                    if (_shouldReleaseOnlyWorkingSet)
                    {
                        lock (ArchiveSessions)
                        {
                            ArchiveSessions.Remove(_sessionId);
                        }
                        // Disposed outside the inner lock but still inside the outer one.
                        session.Dispose();
                    }
                    else
                    {
                        if (!ArchiveSwitchOffTimers.ContainsKey(session))
                        {
                            var timer = new DelayedOperation("ArchiveSessionSwitchOff", () =>
                            {
                                try
                                {
                                    lock (ArchiveSessions)
                                    {
                                        // If InitArchive took the timer out first, the session is
                                        // in use again and must survive.
                                        if (!ArchiveSwitchOffTimers.ContainsKey(session))
                                            return;

                                        ArchiveSwitchOffTimers.Remove(session);
                                        ArchiveSessions.Remove(_sessionId);
                                    }

                                    // Disposal happens after the lock is left, so stopping the
                                    // player does not block other requests waiting on
                                    // ArchiveSessions.
                                    session.Dispose();
                                }
                                catch (ThreadAbortException)
                                { }
                                catch (Exception ex)
                                {
                                   Logger.LogException(ex, string.Empty);
                                }
                            });

                            ArchiveSwitchOffTimers.Add(session, timer);
                            timer.RequestRunAfter(WaitForFrames);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Detaches this request's queue. Once the encoder has no subscribers it is either released
        /// now or given a 30 second switch-off that InitRealtime can cancel by reusing the encoder.
        /// </summary>
        private void FreeRealtimeEncoder()
        {
            lock (RealtimeEncoders)
            {
                Dictionary<int, FrameEncoder> resolutionToEncoderMap;
                if (!RealtimeEncoders.TryGetValue(CheckChannelAndDevice(), out resolutionToEncoderMap))
                {
                    return;
                }

                int resolutionHash = GetHashCodeForEncoder(_requestedResolutionX, _requestedResolutionY, _isForceUseMainStreamType);
                FrameEncoder frameEncoder;
                if (!resolutionToEncoderMap.TryGetValue(resolutionHash, out frameEncoder))
                {
                    return;
                }

                frameEncoder.DetachFrameQueue(FramesQueueId);

                // Other requests still attached keep the encoder running, so no release or timer
                // is set up.
                if (frameEncoder.CountSubscribers == 0)
                    if (_shouldReleaseOnlyWorkingSet)
                    {
                        resolutionToEncoderMap.Remove(resolutionHash);
                        if (resolutionToEncoderMap.Count == 0)
                            RealtimeEncoders.Remove(CheckChannelAndDevice());
                        ReleaseFrameEncoder(frameEncoder);
                    }
                    else
                    {
                        if (!RtStreamsSwitchOffTimers.ContainsKey(frameEncoder))
                        {
                            var timer = new DelayedOperation("FrameEncoderSwitchOff", () =>
                            {
                                try
                                {
                                    lock (RealtimeEncoders)
                                    {
                                        // The callback does nothing if the timer was taken over by
                                        // a new request or the encoder has regained subscribers in
                                        // the meantime.
                                        if (!RtStreamsSwitchOffTimers.ContainsKey(frameEncoder) || frameEncoder.CountSubscribers > 0)
                                            return;

                                        RtStreamsSwitchOffTimers.Remove(frameEncoder);
                                        resolutionToEncoderMap.Remove(resolutionHash);
                                        if (resolutionToEncoderMap.Count == 0)
                                            RealtimeEncoders.Remove(CheckChannelAndDevice());
                                    }

                                    // Released outside the lock, after it has left all maps, so no
                                    // new request can find it.
                                    ReleaseFrameEncoder(frameEncoder);
                                }
                                catch (ThreadAbortException)
                                {
                                }
                                catch (Exception ex)
                                {
                                    Logger.LogException(ex, string.Empty);
                                }
                            });

                            RtStreamsSwitchOffTimers.Add(frameEncoder, timer);
                            timer.RequestRunAfter(30000);
                        }
                    }
            }
        }

        /// <summary>
        /// Detaches the encoder's id from the live camera channel, if one is found for this user,
        /// before disposing it, so the channel stops delivering frames to the encoder.
        /// </summary>
        private void ReleaseFrameEncoder(FrameEncoder frameEncoder)
        {
            RealTimeCameraChannel realCameraChannel;
            if ((realCameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(GetChannelId(), CurrentUser)) != null)
            {
                realCameraChannel.FullDetachFrameQueue(frameEncoder.Id);
            }

            frameEncoder.Dispose();
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Sends its own error response and returns false on the first bad parameter. A sessionid
        /// in archive mode replaces the archive parameters, because the session already holds them.
        /// </summary>
        private bool ParseInputParameters()
        {
            if (!ParseCommonParameters())
                return false;

            ParseArchiveMode();
            if (_isArchiveMode)
            {
                if (GetParameters().ContainsKey("sessionid"))
                {
                    try
                    {
                        _sessionId = Guid.Parse(GetParameters()["sessionid"]);
                    }
                    catch
                    {
                        SendErrorResponse("Parsing \"Sessionid\" parameter is failed");
                        return false;
                    }
                }
                else
                {
                    if (!ParseArchiveParams())
                        return false;
                }
            }

            if (GetParameters().ContainsKey("fps"))
            {
                try
                {
                    _fps = Int32.Parse(GetParameters()["fps"]);
                }
                catch
                {
                    SendErrorResponse("Parsing \"fps\" parameter is failed");
                    return false;
                }
            }

            if (!ParseRealtimeCameraParams())
                return false;

            if (GetParameters().ContainsKey("resolutionx"))
            {
                try
                {
                    _requestedResolutionX = Int32.Parse(GetParameters()["resolutionx"]);
                }
                catch
                {
                    SendErrorResponse("Parsing \"resolutionX\" parameter is failed");
                    return false;
                }
            }

            if (GetParameters().ContainsKey("resolutiony"))
            {
                try
                {
                    _requestedResolutionY = Int32.Parse(GetParameters()["resolutiony"]);
                }
                catch
                {
                    SendErrorResponse("Parsing \"resolutionY\" parameter is failed");
                    return false;
                }
            }

            if (GetParameters().ContainsKey("oneframeonly"))
            {
                try
                {
                    _oneFrameOnly = Boolean.Parse(GetParameters()["oneframeonly"]);
                }
                catch
                {
                    SendErrorResponse("Parsing \"OneFrameOnly\" parameter is failed");
                    return false;
                }
            }

            if (GetParameters().ContainsKey("streamtype"))
            {
                // Only the value mainvideo, in any letter case, forces the main stream; any other
                // value clears the flag.
                _isForceUseMainStreamType = string.Compare(GetParameters()["streamtype"].ToLowerInvariant(), "mainvideo", StringComparison.InvariantCulture) == 0;
            }

            // One-frame requests never join or return a session: a fresh one is created and later
            // released at once.
            if (_oneFrameOnly)
                _sessionId = Guid.Empty;

            // Both resolutions are clamped to 64 through 2048. This also keeps each one inside its
            // field of the encoder key.
            if (_requestedResolutionX < 64)
                _requestedResolutionX = 64;
            if (_requestedResolutionX > 2048)
                _requestedResolutionX = 2048;

            if (_requestedResolutionY < 64)
                _requestedResolutionY = 64;
            if (_requestedResolutionY > 2048)
                _requestedResolutionY = 2048;

            if (!CheckAccess())
                return false;

            _rotationMode = SecChannel.MainStreamRotationMode;

            return true;
        }

        /// <summary>
        /// Order: checks and parsing, then Initialize, one frame wait, and the response; Release
        /// always follows once Initialize has been reached.
        /// </summary>
        public override void ProcessRequest()
        {
            // The request body is not read; everything comes from GetParameters.
            GetRequest().InputStream.Close();

            if (!CheckRam())
                return;

            // input parameters
            if (!ParseInputParameters())
                return;

            // Checked after parsing, because CurrentUser is only used from there on.
            if (!CurrentUser.Group.CanGetTranscodedVideoFromMobileServer)
            {
                SendErrorResponse("Access to CallevelGorizont Gateway denied for this usergroup");
                return;
            }

            try
            {
                // init work on server
                Initialize();

                // wait for frames
                FrameRef frame;
                if (!_isArchiveMode)
                {
                    // wait realtime frame
                    frame = _realtimeQueue.Dequeue(WaitForFrames);
                }
                else
                {
                    ArchiveSession session;
                    lock (ArchiveSessions)
                    {
                        // If the session has vanished, nothing is sent, and Release finds nothing
                        // to free.
                        if (!ArchiveSessions.TryGetValue(_sessionId, out session))
                            return;
                    }

                    // Reported only after the encoder's output has drained, so the frames already
                    // queued are served first.
                    if (session.IsEndOfArchive)
                    {
                        SendErrorResponse("End of archive");
                        return;
                    }

                    // wait archive frame
                    frame = session.GetNextFrame(WaitForFrames);
                }

                // send frame to client
                if (frame != null)
                {
                    try
                    {
                        GetResponse().ContentType = "image/jpeg";
                        // These headers, with a past Expires value, stop clients and proxies from
                        // caching a frame that changes with each poll.
                        GetResponse().AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
                        GetResponse().AddHeader("Pragma", "no-cache");
                        GetResponse().AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
                        // The session id is returned only for archive sessions that may be
                        // resumed; one-frame requests use a throwaway session.
                        if (_isArchiveMode && !_oneFrameOnly)
                        {
                            GetResponse().AddHeader("SessionId", _sessionId.ToString());
                        }
                        using (ChunkedWriter socketContext = new ChunkedWriter(GetResponse().OutputStream, 1, WaitAllTimeout))
                        {
                            // The response body is the frame's undecoded byte range, sent as
                            // image/jpeg.
                            socketContext.Write(frame.FrameWrapper.UndecodedRefData.Buffer, frame.FrameWrapper.UndecodedRefData.Offset, frame.FrameWrapper.UndecodedRefData.Length, false);
                        }
                    }
                    finally
                    {
                        // The frame is disposed even if writing fails.
                        frame.Dispose();
                    }
                }

                if (_oneFrameOnly)
                {
                    // A one-frame request frees its encoder or session at once instead of keeping
                    // it for a later request.
                    _shouldReleaseOnlyWorkingSet = true;
                }

                return;
            }
            catch (HttpListenerException)
            {
               // A client that disconnects during the write lands here and is only logged.
               Logger.LogInfo("Write HttpListenerException.");
            }
            catch (NullReferenceException)
            {
                Logger.LogInfo("Write NullReferenceException.");
            }
            finally
            {
                Release();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Packs the flag into bit 31, Y into bits 16 and up, and X into the low bits. With the
        /// 2048 clamp the fields cannot overlap, and a true flag makes the key negative.
        /// </summary>
        private int GetHashCodeForEncoder(int resolutionX, int resolutionY, bool forceMainStream)
        {
            return Convert.ToInt32(forceMainStream) << 31 | resolutionY << 16 | resolutionX;
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// Wraps an archive player and an encoder for one client's playback. Player callbacks push
    /// frames into the encoder, and the encoder fills _archiveQueue at the requested fps for
    /// GetNextFrame.
    /// </summary>
    public class ArchiveSession : IDisposable
    {
        #region Private members

        /// <summary>
        /// Key under which _archiveQueue is attached to this session's encoder.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        private readonly DependentFrameQueue _archiveQueue = new DependentFrameQueue(1, 5000, false);

        private ArchiveFrameEncoder _archiveFrameEncoder;
        private ArchivePlayer _archiveProvider;

        private bool _endOfArchive;

        #endregion

        #region Life cycle

        public ArchiveSession(IFrameDecodingService frameDecodingService, IArchiveFramesReceiverFabric archiveFramesReceiverFabric, Guid channelId,
            DateTime archiveStartTime, double archiveSpeed, bool isForward, bool oneFrameOnly, User user, int resolutionX, int resolutionY, int fps, RotationModes rotationMode)
        {
            // Throws before any player or encoder exists if there are no gateway settings, so
            // nothing needs cleaning up.
            _archiveQueue.IsClientServerQueue = true;

            GatewayServerBuilder builder;
            if (!GatewayServerBuilder.TryGatewayServerBuilder(out builder))
            {
                throw new GardalorException("null reference gateway server builder, construct archive session");
            }

            GatewaySettings settings = builder.Settings;

            _archiveFrameEncoder = new ArchiveFrameEncoder(frameDecodingService, resolutionX, resolutionY, settings.FpsLimit.GetValueOrDefault(), settings.UsePFrames, false, rotationMode, false);

            _archiveProvider = new ArchivePlayer(archiveFramesReceiverFabric, channelId, user, null, false);
            // Frames reach the encoder only through this callback, on whatever thread the player
            // uses.
            _archiveProvider.SetReadCallback((s, f) => FrameCameFromArchiveFrameChannel(f));
            _archiveProvider.Play(isForward, archiveSpeed, true, false, 0, archiveStartTime, false, true, true, SearchTypes.None);

            // The queue is attached after Play has started.
            _archiveFrameEncoder.AttachFrameQueue(_id, _archiveQueue, fps, true);
        }

        /// <summary>
        /// Errors are logged and swallowed so they never propagate into the player's callback.
        /// </summary>
        private void FrameCameFromArchiveFrameChannel(ArchiveFrameData frameWithId)
        {
            try
            {
                // The end-of-archive marker may carry a last frame, which is still enqueued so the
                // client receives it.
                if (frameWithId.EnqOfArchive != null)
                {
                    _endOfArchive = true;
                    if (frameWithId.frame != null)
                        _archiveFrameEncoder.VideoSourceQueue.Enqueue(frameWithId.frame.GetCopy());
                }

                // Ordinary frames are forwarded only when they are video.
                if (frameWithId.frame != null && frameWithId.frame.FrameWrapper.IsVideoFrame())
                    _archiveFrameEncoder.VideoSourceQueue.Enqueue(frameWithId.frame.GetCopy());
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Error in recieving frames from archive");
            }
        }

        #endregion

        #region IsEndOfArchive

        public bool IsEndOfArchive
        {
            // True only when the end marker has been seen and every encoded frame has been taken.
            // For example, if the marker arrives with 2 frames still queued, this stays false for
            // two more requests.
            get { return _archiveQueue.Count == 0 && _endOfArchive; }
        }

        #endregion

        #region GetNextFrame

        public FrameRef GetNextFrame(int maxWaitTimeMs)
        {
            // Returns whatever Dequeue gives after up to maxWaitTimeMs. ProcessRequest treats a
            // null result as no frame and sends nothing.
            return _archiveQueue.Dequeue(maxWaitTimeMs);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The player is stopped first so no callback feeds an encoder that is being disposed.
        /// Nulling the fields makes a second call skip them.
        /// </summary>
        public void Dispose()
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

            _archiveQueue.Dispose();
        }

        #endregion
    }
}
