/*
 * Runs one RTSP media stream: a background thread started by the constructor resolves the channel,
 * builds either a live or an archive frame provider that fills a queue, and records the stream
 * settings in the session state. The receiving loop then dequeues frames, converts them, updates
 * the session's track list from H.264 SPS/PPS or MJPEG frames, and packetizes each frame into RTP
 * packets handed to the registered batch handlers. Per-codec sequence numbers and the video and
 * audio timestamp generators carry over from frame to frame. Dispose stops the loop, releases
 * WaitForFrame callers and drops all handlers; SessionEnded fires when the thread finishes.
 */
using System;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer.Rtsp.Exceptions;
using Gardalor.ClientServer.Rtsp.MediaSources;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

class RtspMediaSource : IDisposable, IPayloadInfo
{
    readonly IChannelAccessController channelAccessController;
    readonly IBytesMemoryManager bytesMemoryManager;
    readonly ArchiveFramesReceiverFactory archiveReceiverFactory;
    readonly FrameDecodingService decodingService;
    readonly int frameTimeout;
    /// <summary>
    /// Checked by the receiving loop after every dequeue, so the loop stops within one frameTimeout
    /// wait after Dispose.
    /// </summary>
    volatile bool disposed;
    /// <summary>
    /// Null until the receiving thread builds it; the track list is changed under syncRoot.
    /// </summary>
    RtspStreamState session;
    /// <summary>
    /// Each sequence number is advanced by reference inside its packetizer and continues across
    /// frames; GetFlags reads the current values.
    /// </summary>
    ushort h264SequenceNumber;
    ushort mjpegSequenceNumber;
    ushort g711USequenceNumber;
    DateTime? lastFrameTime;
	public DateTime? LastFrameTime { get { return lastFrameTime; } private set { lastFrameTime = value; } }

    Action<RtpPackedFramesWrapper> rtpPacketBatchReceived;

    /// <summary>
    /// Until the first H.264 I-frame or permitted MJPEG frame arrives, converted frames are
    /// dropped, so clients never receive P-frames or sound without a preceding key frame. A null
    /// dequeue ends the loop with TimeoutException, and the video timeout check sits outside the
    /// try, so both failures leave the loop and reach ReceivingThreadProc. Errors inside the try
    /// are logged and that frame is skipped.
    /// </summary>
    void ReceiveFrames(DependentAndSoundFrameQueue queue) {
        using(var soundTranscoder = new SoundTranscoder(FrameEncodingFormats.G711U, decodingService)) {
            var context = new ReceivingContext(soundTranscoder);
            while(!disposed) {
                using(var frame = queue.Dequeue(frameTimeout)) {
                    if(disposed)
                        return;
                    if(frame == null)
                        throw new TimeoutException("Couldn't receive frame for allotted time: server configuration was changed or error occurred.");
                    CheckReceivingVideoFramesTimeout(frame, context);
                    try {
                        using(var convertedFrame = TryConvertFrame(frame, context)) {
                            if(convertedFrame == null)
                                continue;
                            if(context.startupPending)
                                continue;
                            FillMediaSourceInfo(convertedFrame);
                            LastFrameTime = convertedFrame.FrameWrapper.TimeStamp;
                            using(var packets = TryPacketizeFrame(convertedFrame)) {
                                if(packets == null || packets.Count == 0)
                                    continue;
                                // The null-conditional call reads the handler field once, so a
                                // concurrent Dispose or removal cannot make the invocation fail.
                                using(var batch = new RtpPackedFramesWrapper(DetermineRtpFrameTypes(convertedFrame), packets))
                                    rtpPacketBatchReceived?.Invoke(batch);
                            }
                        }
                    } catch(RtspHuffmanCoeffsException) {
                        // From now on MJPEG frames go through FrameTranscoder instead of being
                        // passed on as they are.
                        context.huffmanCoeffsFailed = true;
                    } catch(Exception ex) {
                        ex.WriteExceptionInfo("Rtsp raw frames receiving->TryConvertFrame");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only H.264 I-frames and MJPEG frames reach a track update; P-frames and sound leave the
    /// tracks alone. Setting frameReceivedEvent here is what lets WaitForFrame return once the
    /// stream can be described.
    /// </summary>
    void FillMediaSourceInfo(FrameRef fr) {
        if(fr.FrameWrapper.IsH264() && fr.FrameWrapper.IsIFrame()) {
            // The first two NAL units of the frame's additional data are used as SPS and PPS;
            // fewer than two throws, which the receiving loop logs before skipping the frame.
            var spsPPS = fr.FrameWrapper.GetAdditionalData();
            using(var spsPPSAsRBytes = bytesMemoryManager.CreateReferencedBytesFrom(spsPPS))
            using(var SPSPPS = NalUnitExtensions.SplitNalUnits(spsPPSAsRBytes, false)) {
                if(SPSPPS.Count < 2)
                    throw new RtspException("RtspSource->Not found correct H.264 SPS PPS");
                lock(syncRoot) {
                    var sps = SPSPPS[0];
                    var pps = SPSPPS[1];
                    frameReceivedEvent.Set();
                    var track = session.Tracks.FirstOrDefault(track1 => track1.SupportsFrameType(RtpFrameTypes.H264I)) as H264TrackDescriptor;
                    // The track list is rebuilt only when the SPS or PPS bytes differ from the
                    // current H.264 track, so repeated I-frames with equal parameters leave it
                    // unchanged.
                    if(track != null && ObjectEquality.AreEqual(track.SpsBytes, sps) && ObjectEquality.AreEqual(track.PpsBytes, pps))
                        return;
                    // Rebuilding replaces every track, putting video at trackID=0 and, when sound
                    // is on, audio at trackID=1.
                    session.Tracks.Clear();
                    session.Tracks.Add(new H264TrackDescriptor("trackID=0", sps, pps));
                    if(session.IsSoundOn)
                        session.Tracks.Add(new AudioTrackDescriptor("trackID=1"));
                    return;
                }
            }
        }
        if(fr.FrameWrapper.IsMjpeg()) {
            lock(syncRoot) {
                frameReceivedEvent.Set();
                if(session.Tracks.FirstOrDefault(track => track.SupportsFrameType(RtpFrameTypes.Mjpeg)) != null)
                    return;
                session.Tracks.Clear();
                session.Tracks.Add(new JpegTrackDescriptor("trackID=0"));
                if(session.IsSoundOn)
                    session.Tracks.Add(new AudioTrackDescriptor("trackID=1"));
            }
        }
    }

    ReferencedList<RtpPacket> TryPacketizeFrame(FrameRef convertedFrame) {
        if(convertedFrame.FrameWrapper.IsH264())
            return TryPacketizeH264(convertedFrame);
        if(convertedFrame.FrameWrapper.IsMjpeg())
            return TryPacketizeMjpeg(convertedFrame);
        if(convertedFrame.FrameWrapper.IsSoundFrame())
            return TryPacketizeG711U(convertedFrame);
        return null;
    }

    ReferencedList<RtpPacket> TryPacketizeH264(FrameRef frameRef) {
        using(var nalUnits = NalUnitExtensions.SplitNalUnits(frameRef.FrameWrapper.Frame.UndecodedRefData, true)) {
            // Returns null while no H.264 track is described, so the loop skips the frame.
            if(session.Tracks.FirstOrDefault(track => track.SupportsFrameType(RtpFrameTypes.H264I)) == null)
                return null;
            // All NAL units of one frame share a single timestamp; the final argument is true only
            // for the last unit, so only the frame's last packet carries that flag.
            var timestamp = videoTimestampGenerator.NextTimestamp();
            using(var frames = new ReferencedList<RtpPacket>()) {
                var lastIndex = nalUnits.Count - 1;
                for(var i = 0; i < nalUnits.Count; i++)
                    using(var packets = PayloadFragmenter.FragmentIntoPackets(bytesMemoryManager, nalUnits[i], ref h264SequenceNumber, timestamp, 1440, i == lastIndex))
                        foreach(var p in packets)
                            frames.Add(p);
                // The list built here is disposed when the using block ends; the caller gets the
                // result of CreateReferencedListCopy and disposes it after the batch is delivered.
                return frames.CreateReferencedListCopy();
            }
        }
    }

    ReferencedList<RtpPacket> TryPacketizeMjpeg(FrameRef frameRef) {
        var data = frameRef.FrameWrapper.Frame.UndecodedRefData;
        if(session.Tracks.FirstOrDefault(track => track.SupportsFrameType(RtpFrameTypes.Mjpeg)) == null)
            return null;
        // MJPEG is dropped when access control forbids it, even if a track exists.
        if(!channelAccessController.IsMjpegAllowed)
            return null;
        var timestamp = videoTimestampGenerator.NextTimestamp();
        using(var frames = new ReferencedList<RtpPacket>()) {
            foreach(var packet in MjpegPacketizer.Packetize(bytesMemoryManager, data, ref mjpegSequenceNumber, timestamp, 255, 255, 1440))
                frames.Add(packet);
            return frames.CreateReferencedListCopy();
        }
    }

    ReferencedList<RtpPacket> TryPacketizeG711U(FrameRef frameRef) {
        if(session.Tracks.FirstOrDefault(track => track.SupportsFrameType(RtpFrameTypes.G711U)) == null)
            return null;
        var data = frameRef.FrameWrapper.Frame.UndecodedRefData;
        // The audio timestamp comes from CSeqGenerator, fed with this frame's payload length.
        var timestamp = audioTimestampGenerator.NextCSeq(data.Length);
        using(var frames = new ReferencedList<RtpPacket>()) {
            foreach(var packet in FramePacketSplitter.CreateRtpPackets(data, ref g711USequenceNumber, timestamp, 1440))
                frames.Add(packet);
            return frames.CreateReferencedListCopy();
        }
    }

    /// <summary>
    /// Any video frame resets the clock; audio-only frames are measured against it. Example:
    /// frameTimeout 5000, last video tick 1000, sound frame at tick 7000 gives 6000 &gt; 5000 and
    /// throws. A stored tick greater than now, as after TickCount wraps, is treated as a reset
    /// instead.
    /// </summary>
    void CheckReceivingVideoFramesTimeout(FrameRef fr, ReceivingContext receivingFramesContext) {
        var now = Environment.TickCount;
        if(fr.FrameWrapper.IsVideoFrame() || receivingFramesContext.lastVideoFrameTick > now) {
            receivingFramesContext.lastVideoFrameTick = now;
            return;
        }
        if(now - receivingFramesContext.lastVideoFrameTick > frameTimeout)
            throw new RtspException("RtspSource->No Video frames timeout");
    }

    /// <summary>
    /// Returns a new FrameRef the caller disposes, or null to skip the frame; it clears
    /// startupPending on H.264 I-frames and permitted MJPEG only.
    /// </summary>
    FrameRef TryConvertFrame(FrameRef fr, ReceivingContext receivingFramesContext) {
        if(fr.FrameWrapper.IsH264() && fr.FrameWrapper.IsIFrame()) {
            receivingFramesContext.startupPending = false;
            return fr.GetCopy();
        }
        if(fr.FrameWrapper.IsMjpeg() && channelAccessController.IsMjpegAllowed) {
            receivingFramesContext.startupPending = false;
            if(receivingFramesContext.huffmanCoeffsFailed) {
                // After a Huffman failure, transcoding is gated by RateLimiter on mjpegTickCount
                // with 450; frames it refuses are dropped.
                if(RateLimiter.TryEnter(ref receivingFramesContext.mjpegTickCount, 450))
                    return FrameTranscoder.TranscodeMjpeg(fr);
                return null;
            }
            return fr.GetCopy();
        }
        if(fr.FrameWrapper.IsSoundFrame())
            try {
                return receivingFramesContext.soundTranscoder.CreateConvertedFrame(fr);
            } catch(Exception e) {
                var now = Environment.TickCount;
                // Transcoding errors are logged at most once per 10000 ticks; a negative
                // difference after TickCount wraps also allows a log entry.
                if(now - receivingFramesContext.lastTranscodeErrorTick > 10000 || now - receivingFramesContext.lastTranscodeErrorTick < 0) {
                    receivingFramesContext.lastTranscodeErrorTick = Environment.TickCount;
                    e.WriteExceptionInfo("RtspSource->SoundTranscoding");
                }
                return null;
            }
        // Frames of no handled kind are copied unchanged; TryPacketizeFrame later returns null for
        // them.
        return fr.GetCopy();
    }

    /// <summary>
    /// Any frame that is neither H.264 nor MJPEG is labelled G711U; only sound frames reach this
    /// through packetization.
    /// </summary>
    static RtpFrameTypes DetermineRtpFrameTypes(FrameRef convertedFrame) {
        var res = RtpFrameTypes.G711U;
        if(convertedFrame.FrameWrapper.IsH264())
            res = convertedFrame.FrameWrapper.IsIFrame() ? RtpFrameTypes.H264I : RtpFrameTypes.H264P;
        if(convertedFrame.FrameWrapper.IsMjpeg())
            res = RtpFrameTypes.Mjpeg;
        return res;
    }
	public event Action SessionEnded;

    /// <summary>
    /// Lock-free subscribe: the combined delegate is stored only if the field still holds the value
    /// read, otherwise the loop retries with the newer value, so concurrent adds and removes are
    /// not lost.
    /// </summary>
    public void AddRtpPacketBatchHandler(Action<RtpPackedFramesWrapper> handler) {
        Action<RtpPackedFramesWrapper> current = rtpPacketBatchReceived;
        Action<RtpPackedFramesWrapper> previous;
        do {
            previous = current;
            Action<RtpPackedFramesWrapper> combined = (Action<RtpPackedFramesWrapper>)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<Action<RtpPackedFramesWrapper>>(ref rtpPacketBatchReceived, combined, previous);
        } while((object)current != (object)previous);
    }

    public void RemoveRtpPacketBatchHandler(Action<RtpPackedFramesWrapper> handler) {
        Action<RtpPackedFramesWrapper> current = rtpPacketBatchReceived;
        Action<RtpPackedFramesWrapper> previous;
        do {
            previous = current;
            Action<RtpPackedFramesWrapper> remaining = (Action<RtpPackedFramesWrapper>)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<Action<RtpPackedFramesWrapper>>(ref rtpPacketBatchReceived, remaining, previous);
        } while((object)current != (object)previous);
    }

    /// <summary>
    /// May return null if read before the receiving thread has created the session.
    /// </summary>
    public RtspStreamState Session {
        get {
            lock(syncRoot)
                if(disposed)
                    throw new ObjectDisposedException("Rtsp dggdfdlgdfg");
                else
                    return session;
        }
    }

    readonly RtpTimestampGenerator videoTimestampGenerator = new RtpTimestampGenerator(90000);
    readonly CSeqGenerator audioTimestampGenerator = new CSeqGenerator();
    readonly ManualResetEvent frameReceivedEvent = new ManualResetEvent(false);
    readonly object syncRoot = new object();
#pragma warning disable NoExceptionCheck
    /// <summary>
    /// The receiving thread starts before the constructor returns, using the already initialized
    /// timestamp generators and syncRoot. Its name includes the channel id, number and start time
    /// in round-trip format.
    /// </summary>
    public RtspMediaSource(RtspParams parameters, IChannelAccessController accessController, IBytesMemoryManager memoryManager, ArchiveFramesReceiverFactory receiverFactory, FrameDecodingService frameDecodingService, int timeout) {
        if(frameDecodingService == null)
            throw new ArgumentNullException(nameof(frameDecodingService));
        channelAccessController = accessController;
        bytesMemoryManager = memoryManager;
        archiveReceiverFactory = receiverFactory;
        decodingService = frameDecodingService;
        frameTimeout = timeout;
        var parameterizedThreadStart = new ParameterizedThreadStart(ReceivingThreadProc);
        ThreadUtils.CreateThread(parameterizedThreadStart, $"RtspSource: id={parameters.ChannelId},num={parameters.ChannelNum},time={parameters.StartTime?.ToString("o") ?? ""}", ThreadPriority.BelowNormal).Start(parameters);
    }
#pragma warning restore NoExceptionCheck

    /// <summary>
    /// Setting the event releases any WaitForFrame callers; the receiving thread exits on its next
    /// loop check. Clearing SessionEnded here means it does not fire for a session ended by
    /// Dispose.
    /// </summary>
    public void Dispose() {
        if(disposed)
            return;
        disposed = true;
        frameReceivedEvent.Set();

        SessionEnded = null;
        rtpPacketBatchReceived = null;
    }

    /// <summary>
    /// Draws and advances the next value from the video timestamp generator.
    /// </summary>
    uint IPayloadInfo.GetHeaderSize() {
        return videoTimestampGenerator.NextTimestamp();
    }

    /// <summary>
    /// Gives the current sequence number of the track's codec, using H.264 for any track that is
    /// neither G711U nor MJPEG.
    /// </summary>
    ushort IPayloadInfo.GetFlags(TrackDescriptor track) {
        if (track.SupportsFrameType(RtpFrameTypes.G711U)) {
            return g711USequenceNumber;
        }
        if (track.SupportsFrameType(RtpFrameTypes.Mjpeg)) {
            return mjpegSequenceNumber;
        }
        return h264SequenceNumber;
    }

    /// <summary>
    /// The event is never reset, so after the first track update or Dispose every call returns true
    /// at once.
    /// </summary>
    public bool WaitForFrame(int millisecondsTimeout) {
        return frameReceivedEvent.WaitOne(millisecondsTimeout);
    }
#pragma warning disable NoExceptionCheck
    /// <summary>
    /// Sound is sent only if both channel and request enable it, and in archive mode also requires
    /// sound recording. Archive mode further needs archiving enabled and an authorized user; a
    /// missing start time becomes DateTime.MinValue. Any failure ends the thread after SessionEnded
    /// fires; timeouts are logged at debug level, other errors at info level.
    /// </summary>
    void ReceivingThreadProc(object state) {
        try {
            var parameters = (RtspParams)state;
            try {
                ChannelStreamTask framesProvider;
                var queue = new DependentAndSoundFrameQueue(150, 30);
                var channel = RtspRequestAuthorizer.FindChannel(parameters, channelAccessController);
                if (channel == null) {
                    throw new RtspException("RtspSource->Not found Channel.");
                }
                var channelId = channel.Id;
                var soundOn = channel.IsSoundOn && parameters.IsSoundOn;
                DateTime? archiveStartTime = null;
                if (parameters.IsArchiveMode) {
                    if (!channel.ArchiveEnabled) {
                        throw new RtspException("RtspSource->Archiving disabled.");
                    }
                    soundOn = soundOn && channel.IsSoundRecOn;
                    var user = channelAccessController.TryGetAuthorizedUser(parameters.Login, parameters.Password);
                    if (user == null) {
                        throw new RtspException("RtspSource->Not found user.");
                    }
                    var archiveParams = new ArchiveFramesParams(channelId, parameters.StartTime ?? DateTime.MinValue, user, parameters.Speed, parameters.IsForward, soundOn, SearchTypes.FULL);
                    framesProvider = new ArchiveFramesProvider(archiveReceiverFactory, archiveParams, queue);
                    var authInfo = user.GetAuthInfo();
                    archiveStartTime = archiveReceiverFactory.GetArchiveActualStartTime(channel.Id, authInfo);
                } else {
                    framesProvider = new StreamFramesProvider(new StreamFramesParams(channelId, soundOn, parameters.StreamType), queue);
                }
                // The session is published under syncRoot before frames flow, so track updates and
                // the Session getter see it.
                lock(syncRoot)
                    session = new RtspStreamState {
                        ChannelId = channelId,
                        IsArchive = parameters.IsArchiveMode,
                        FrameTimeDivider = parameters.Speed,
                        IsSoundOn = soundOn,
                        IsVideoEnabled = parameters.IsForward,
                        StreamType = parameters.StreamType,
                        ArchiveStartTime = archiveStartTime,
                        FirstFrameTime = parameters.StartTime
                    };
                // Disposing the provider when ReceiveFrames returns or throws stops the frame
                // source feeding the queue.
                using(framesProvider)
                    ReceiveFrames(queue);
            } finally {
                SessionEnded?.Invoke();
            }
        } catch(TimeoutException e) {
            e.WriteExceptionDebug("Rtsp->MediaSource");
        } catch(Exception e) {
            e.WriteExceptionInfo("Rtsp->MediaSource");
        }
    }
#pragma warning restore NoExceptionCheck
    /// <summary>
    /// Holds state for one run of the receiving loop; lastVideoFrameTick starts at creation time,
    /// so the video timeout also covers a stream that never delivers video.
    /// </summary>
    class ReceivingContext
    {
        public readonly SoundTranscoder soundTranscoder;
        public bool huffmanCoeffsFailed;
        public int lastTranscodeErrorTick;
        public int mjpegTickCount;
        public int lastVideoFrameTick = Environment.TickCount;
        public bool startupPending = true;
        public ReceivingContext(SoundTranscoder soundTranscoder)
        {
            if(soundTranscoder == null)
                throw new ArgumentNullException(nameof(soundTranscoder));
            this.soundTranscoder = soundTranscoder;
        }
    }
}
