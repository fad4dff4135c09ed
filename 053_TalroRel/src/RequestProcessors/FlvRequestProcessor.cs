/*
 * Serves an authenticated "flv" request by streaming a channel's H264 video, and optionally its
 * sound, into the HTTP response as FLV tags. ProcessRequest parses the parameters, then Initialize
 * connects one shared frame queue to either a live camera channel or an archive frames provider. A
 * loop drains that queue and turns each frame into tag bytes through McFlvWriter, sending them out
 * through a ChunkedWriter. Frames are dropped until the first H264 I-frame supplies the decoder
 * configuration. Release runs in a finally block, so the queue is detached and the archive
 * provider disposed however the loop ends.
 */
using System;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Common;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.Queues;
using Gardalor.RealTimeFrameProviding;
using TalroRel.Flv;
using TalroRel.Utils;

namespace TalroRel.RequestProcessors
{
    /// <summary>
    /// Registers this processor under the request name "flv" and requires authentication before it
    /// runs.
    /// </summary>
    [RawRequestProcessorRegInfo(
        RequestName = "flv",
        NeedAuth = true,
        RequestProcessorType = typeof(FlvRequestProcessor))]
    class FlvRequestProcessor : CommonVideoChannelRequestProcessor
    {
        /// <summary>
        /// Creates the receivers that read archived frames; used only in archive mode, when
        /// ArchiveFramesProvider is built.
        /// </summary>
        readonly IArchiveFramesReceiverFabric _archiveFramesReceiverFabric;
        /// <summary>
        /// Finds the live camera channel for the current user, both when queues are attached in
        /// Initialize and when they are detached in Release.
        /// </summary>
        readonly GatewayRtChannelProvider _gatewayRtChannelProvider;
        /// <summary>
        /// Dequeue wait in milliseconds, so ten consecutive empty waits end the stream after about
        /// ten seconds; CalcPieceLengthMs also uses it as its chunks-per-second value.
        /// </summary>
        private const int WaitAllTimeout = 1000;
        /// <summary>
        /// Lower bound in bytes for _soundFragmentLength.
        /// </summary>
        private const int MinSoundFragmentLength = 50;
        /// <summary>
        /// Current sound slice length in bytes; it starts at 200 and only ever shrinks.
        /// </summary>
        private int _soundFragmentLength = 200;
        /// <summary>
        /// Set once the AVC decoder configuration record has been written; until then every
        /// dequeued frame is skipped.
        /// </summary>
        private bool _gotDecoderInfo;
        /// <summary>
        /// Receives both video and sound frames, from the live channel or from the archive
        /// provider, and is drained by the loop in ProcessRequest.
        /// </summary>
        readonly DependentAndSoundFrameQueue _queue = new DependentAndSoundFrameQueue(300, 20);
        private readonly ISoundFrameConverter _soundFrameConverter;
        /// <summary>
        /// Non-null only in archive mode; the loop uses it to detect the end of the archive.
        /// </summary>
        private ArchiveFramesProvider _archiveFramesProvider;
        /// <summary>
        /// MinValue means no frame has arrived yet, which lets the loop tell an empty archive from
        /// one that has run out.
        /// </summary>
        private DateTime _lastFrameTimestamp = DateTime.MinValue;
        /// <summary>
        /// Stream type that was actually attached; it is set only in live mode, so in archive mode
        /// it keeps its default when passed to the writer factory.
        /// </summary>
        private ChannelStreamTypes _streamType;
        /// <summary>
        /// Requested stream type; it stays null when the "streamtype" parameter is absent or not
        /// recognised.
        /// </summary>
        public ChannelStreamTypes? ChannelStreamType;
        
        public FlvRequestProcessor(
            IRequestValidator requestValidator,
            IAuthorizator authorizator,
            IFrameDecodingService frameDecodingService,
            IArchiveFramesReceiverFabric archiveFramesReceiverFabric,
            IChannelsConfigReader channelsConfigReader,
            GatewayRtChannelProvider gatewayRtChannelProvider) :
                base(requestValidator, authorizator, channelsConfigReader)
        {
            _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
            _gatewayRtChannelProvider = gatewayRtChannelProvider;
            _soundFrameConverter = frameDecodingService.CreateSoundFrameConverter();
        }

        /// <summary>
        /// The body is a live stream, so these headers forbid any caching of the response.
        /// </summary>
        protected override void AfterConstruct()
        {
            base.Response.ContentType = @"video/x-flv";
            base.Response.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
            base.Response.AddHeader("Pragma", "no-cache");
            base.Response.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
        }

        /// <summary>
        /// Returns false to stop ProcessRequest before anything is written. Archive parameters are
        /// parsed only when archive mode is set, and the access check runs last.
        /// </summary>
        private bool ParseInputParameters()
        {
            if (!ParseBaseParams())
                return false;

            ParseArchiveMode();
            ParseSound();
            ParseChannelStreamType();

            if (_isArchiveMode)
                if (!ParseArchiveParams())
                    return false;

            if (!CheckAccess())
                return false;

            return true;
        }

        /// <summary>
        /// Matching is case-insensitive, so "MainVideo" and "mainvideo" both map to MainVideo; any
        /// other value leaves ChannelStreamType unchanged.
        /// </summary>
        protected void ParseChannelStreamType()
        {
            string rawChannelStreamType;
            if (Params.ContainsKey("streamtype") && Params.TryGetValue("streamtype", out rawChannelStreamType))
            {
                switch (rawChannelStreamType.ToLowerInvariant())
                {
                    case "mainvideo":
                        ChannelStreamType = ChannelStreamTypes.MainVideo;
                        break;

                    case "alternativevideo":
                        ChannelStreamType = ChannelStreamTypes.AlternativeVideo;
                        break;
                }
            }
        }

        /// <summary>
        /// In live mode the video queue and, when sound is wanted, the matching sound stream are
        /// attached under the same FramesQueueId, so Release can detach both with one call. Main
        /// video pairs with MainSound; any other type pairs with AlternativeSound.
        /// </summary>
        protected void Initialize()
        {
            _lastFrameTimestamp = DateTime.MinValue;

            if (!_isArchiveMode)
            {
                RealTimeCameraChannel rtChannel = _gatewayRtChannelProvider.FindRealTimeCameraChannelForUser(_channelId, CurrentUser);
                _streamType = GetPreferedStreamType(rtChannel);

                rtChannel.AttachFrameQueue(_streamType, FramesQueueId, _queue);

                if (NeedPlaySound)
                {
                    ChannelStreamTypes sndChStreamtype = _streamType == ChannelStreamTypes.MainVideo ? ChannelStreamTypes.MainSound : ChannelStreamTypes.AlternativeSound;
                    rtChannel.AttachFrameQueue(sndChStreamtype, FramesQueueId, _queue);
                }
            }
            else
            {
                // Despite its name, this variable holds only the parameters; the archive provider
                // that fills _queue is created on the next step.
                var provider = new ArchiveFramesParams(
                    channelId: _channelId, 
                    earliestAvailableArchiveStartTime: _archiveStartTime,
                    currentUser: CurrentUser,
                    archiveSpeed: _archiveSpeed,
                    isForward: _isForward,
                    isSoundOn: NeedPlaySound);

                _archiveFramesProvider = new ArchiveFramesProvider(_archiveFramesReceiverFabric, provider, _queue);
            }
        }

        /// <summary>
        /// Throws unless some stream is H264. Example: if main is not H264 and the alternative is
        /// in use and H264, the method returns AlternativeVideo whatever was requested. If main is
        /// H264 and AlternativeVideo is requested but the alternative is not H264, it returns
        /// MainVideo.
        /// </summary>
        private ChannelStreamTypes GetPreferedStreamType(RealTimeCameraChannel rtChannel)
        {
            SecChannel chDef = rtChannel.ChDef;

            // Together, these two flags mean that the main stream is not H264 and there is no H264
            // alternative stream in use.
            bool usingMainButH264Undefined = chDef.MainStreamSettings.StreamFormat != VideoStreamFormats.H264 && !chDef.UseAlternativeStream;
            bool usingAlternativeButH264Undefined = chDef.MainStreamSettings.StreamFormat != VideoStreamFormats.H264 &&
                                                    chDef.UseAlternativeStream && chDef.AlternativeStreamSettings.StreamFormat != VideoStreamFormats.H264;
            if (usingMainButH264Undefined || usingAlternativeButH264Undefined)
            {
                Log(@"Only h264 streams supported. No H264 video on this channel.");
                throw new GardalorException(@"Requested H264 FLV for channel with no H264 stream, channelId=" + rtChannel.ChannelId);
            }

            // Without a "streamtype" parameter the main stream is preferred.
            ChannelStreamTypes preferedStreamType = ChannelStreamType ?? ChannelStreamTypes.MainVideo;

            // Если на канале альтернативный поток не сконфигурирован, пусть будет main (ASM-31362)
            if (!chDef.UseAlternativeStream && preferedStreamType == ChannelStreamTypes.AlternativeVideo)
                return ChannelStreamTypes.MainVideo;

            // если камера имеет тербуемый видеопоток - то, что чего запрашивают?
            // пусть так и будет, в любой другой ситуации GW запрашивает явно H264 видеопоток
            bool preferedStreamTypeHasSupportableFormat = chDef.MainStreamSettings.StreamFormat != VideoStreamFormats.H264;
            // Because of the check above, reaching this point with a non-H264 main stream means
            // the alternative is in use and is H264.
            if (preferedStreamTypeHasSupportableFormat)
                return ChannelStreamTypes.AlternativeVideo;

            // Here the main stream is H264, so a request for a non-H264 alternative stream falls
            // back to main.
            if (preferedStreamType == ChannelStreamTypes.AlternativeVideo && chDef.AlternativeStreamSettings.StreamFormat != VideoStreamFormats.H264)
                return ChannelStreamTypes.MainVideo;

            return preferedStreamType;
        }

        public override void ProcessRequest()
        {
            if (!ParseInputParameters())
                return;

            // The request body is never read, so its stream is closed before the response starts.
            Request.InputStream.Close();

            int emptyFramesCounter = 0;

            Response.ContentEncoding = Encoding.UTF8;

            // Each Write returns false when it fails; such a failure breaks the loop, and the
            // using block disposes the writer after Release.
            using (var windowedStreamWriter = new ChunkedWriter(Response.OutputStream, 1, 0))
            {
                try
                {
                    Initialize();

                    var mcFlvWriter = FlvWriterFactory.CreateMcFlvWriter(new GetFrameIntervalParameters
                    {
                        ArchiveIsForward = _isForward,
                        ArchiveSpeed = _archiveSpeed,
                        ChannelId = ChannelId,
                        IsArchiveMode = _isArchiveMode,
                        StreamType = _streamType,
                        User = CurrentUser
                    });

                    // The FLV header and the metadata are fixed bytes, sent once before any frame.
                    byte[] flvHeaderBytes = McFlvWriter.GetFlvHeaderBytes();
                    windowedStreamWriter.Write(flvHeaderBytes, 0, flvHeaderBytes.Length, false); //allow blocking

                    byte[] metaBytes = McFlvWriter.GetMetaBytes();
                    windowedStreamWriter.Write(metaBytes, 0, metaBytes.Length, false); //allow blocking

                    while (!_isFinished)
                    {
                        // The counter resets whenever a frame arrives, so only ten empty waits in
                        // a row end the stream.
                        if (emptyFramesCounter >= 10)
                        {
                            _isFinished = true;
                            break;
                        }

                        // Dequeue returns null after WaitAllTimeout. The using block disposes
                        // every FrameRef, including frames skipped by continue.
                        using (FrameRef frame = _queue.Dequeue(WaitAllTimeout))
                        {
                            if (frame == null)
                            {
                                if (_archiveFramesProvider != null)
                                {
                                    // The archive ended before any frame arrived, so a no-frames
                                    // tag is sent instead of an end-of-archive tag.
                                    // _lastFrameTimestamp is also set by frames dropped while
                                    // waiting for decoder info.
                                    if (_archiveFramesProvider.EndOfArchive && _lastFrameTimestamp == DateTime.MinValue)
                                    {
                                        byte[] nftBytes = mcFlvWriter.GetNoFramesTagBytes(DateTime.UtcNow);
                                        windowedStreamWriter.Write(nftBytes, 0, nftBytes.Length, false);
                                        _isFinished = true;
                                        break;
                                    }
                                    
                                    // The end of the archive is signalled only after the queue is
                                    // drained; while data remains, the timeout counts as an empty
                                    // wait and the loop retries.
                                    if (_archiveFramesProvider.EndOfArchive && !_queue.HasData)
                                    {
                                        byte[] lastBytes = mcFlvWriter.GetMelneDorEndOfArchiveTagBytes(DateTime.UtcNow);
                                        windowedStreamWriter.Write(lastBytes, 0, lastBytes.Length, false);

                                        _isFinished = true;
                                        break;
                                    }                                    
                                }
                                // In live mode every timeout ends up here, because no
                                // end-of-archive check applies.
                                emptyFramesCounter++;
                                continue;
                            }
                            emptyFramesCounter = 0;

                            // Any frame that is neither H264 nor sound aborts the stream through
                            // the catch block.
                            if (!frame.FrameWrapper.IsH264() && !frame.FrameWrapper.IsSoundFrame())
                                throw new Exception("Received wrong frame. Only H264 channels can be requested.");

                            _lastFrameTimestamp = frame.FrameWrapper.TimeStamp;

                            // Until the first H264 I-frame arrives, every frame is dropped, sound
                            // included. That I-frame's SpecInitData becomes the decoder
                            // configuration record, which is written once, before the frame
                            // itself.
                            if (!_gotDecoderInfo)
                            {
                                bool isIFrame = frame.FrameWrapper.IsH264() && frame.FrameWrapper.IsIFrame();
                                if(!isIFrame)
                                    continue;

                                _gotDecoderInfo = true;
                                // The cast relies on H264 I-frames carrying a RawH264IFrame.
                                var rawH264IFrame = (RawH264IFrame)frame.FrameWrapper.Frame;
                                byte[] decoderParamsBytes = McFlvWriter.GetAvcDecoderConfigurationRecord(rawH264IFrame.SpecInitData);
                                windowedStreamWriter.Write(decoderParamsBytes, 0, decoderParamsBytes.Length, false);
                            }

                            DateTime timestamp = frame.FrameWrapper.TimeStamp;
                            
                            if (frame.FrameWrapper.IsSoundFrame())
                            {
                                // A failed write breaks the loop without setting _isFinished; the
                                // finally block still releases the queues.
                                if (!TryWriteSoundFrame(windowedStreamWriter, mcFlvWriter, frame, timestamp))
                                    break;
                            }
                            else
                            {
                                if (!TryWriteVideoFrameWithTimestamp(windowedStreamWriter, mcFlvWriter, frame, timestamp))
                                    break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Exception in FLV Request Processor");
                    _isFinished = true;
                }
                finally
                {
                    Release();
                }
            }
        }

        /// <summary>
        /// Shrinks the slice length toward the smallest fragment seen, with MinSoundFragmentLength
        /// as the floor. Example: at 200, a 120-byte fragment sets it to 120; a 30-byte fragment
        /// then sets it to 50 and is still sent whole. Longer fragments are sliced.
        /// </summary>
        private bool TryWriteSoundFrame(ChunkedWriter windowedStreamWriter, McFlvWriter mcFlvWriter,
            FrameRef frame, DateTime frameTimestamp)
        {
            using (IReferencedBytes rawSoundFrame = _soundFrameConverter.GetSoundFragment(frame))
            {
                if (rawSoundFrame.Length < _soundFragmentLength)                    
                    _soundFragmentLength = rawSoundFrame.Length > MinSoundFragmentLength ? rawSoundFrame.Length : MinSoundFragmentLength;
                
                if (rawSoundFrame.Length <= _soundFragmentLength)
                {
                    if (!TryWriteSoundFragment(windowedStreamWriter, mcFlvWriter, rawSoundFrame, frameTimestamp))
                        return false;
                }
                else if (!TrySliceAndWriteSoundFrame(windowedStreamWriter, mcFlvWriter, rawSoundFrame, frameTimestamp)) 
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the fragment into nearly equal pieces no longer than the slice length, up to the
        /// remainder added to the last piece. Example: 450 bytes at length 120 gives 4 pieces of
        /// 112 bytes with a tail of 2, so the pieces are 112, 112, 112 and 114.
        /// </summary>
        private bool TrySliceAndWriteSoundFrame(ChunkedWriter windowedStreamWriter, McFlvWriter mcFlvWriter,
                                                IReferencedBytes fragment, DateTime frameTimestamp)
        {
            int piecesCount = fragment.Length / _soundFragmentLength;
            if (fragment.Length % _soundFragmentLength != 0)
                piecesCount++;
            int desiredPieceLengthInBytes = fragment.Length / piecesCount;
            int lastPieceTailInBytes = fragment.Length % piecesCount;

            int maxPieceDurationMs = 0;
            int currentFragmentOffset = 0;

            for (int pieceIndex = 0; pieceIndex < piecesCount; pieceIndex++)
            {
                int currentPieceLength = CalcCurrentPieceLengthInBytes(pieceIndex, piecesCount,
                    lastPieceTailInBytes, desiredPieceLengthInBytes);
                using (var slice = fragment.CreateSubReferencedBytes(currentFragmentOffset, currentPieceLength))
                {
                    currentFragmentOffset += currentPieceLength;
                    var sliceTimestamp = frameTimestamp.AddMilliseconds(maxPieceDurationMs);
                    // Duration comes from the nominal piece length, so the last piece's extra tail
                    // bytes never shift the timestamps; 112 bytes advances each slice by 14 ms.
                    int sliceDurationMs = CalcPieceLengthMs(desiredPieceLengthInBytes);
                    maxPieceDurationMs += sliceDurationMs;
                    if (!TryWriteSoundFragment(windowedStreamWriter, mcFlvWriter, slice, sliceTimestamp))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 8000 divided by 1000 gives 8 bytes per millisecond; integer division drops the
        /// remainder, so 112 bytes gives 14 ms and a piece under 8 bytes gives 0.
        /// </summary>
        private static int CalcPieceLengthMs(int desiredPieceLengthInBytes)
        {
            int chunksPerSecond = WaitAllTimeout; // Количество кусков по сигналу
            const short aac200FrameSize = 8000; // Размер фрейма для 200 мс семпла
            int aacFrameSizeForSamplingTime = aac200FrameSize / chunksPerSecond; // Размер фрейма для данной частоты 
            return desiredPieceLengthInBytes / aacFrameSizeForSamplingTime; // Норм кол-во миллисекунд для куска
        }

        /// <summary>
        /// Only the last piece takes the remainder, so all pieces together cover the whole
        /// fragment.
        /// </summary>
        private static int CalcCurrentPieceLengthInBytes(int pieceIndex, int piecesCount, int lastPieceTail, int desiredPieceLengthInBytes)
        {
            int additional = pieceIndex == piecesCount - 1 ? lastPieceTail : 0;
            return desiredPieceLengthInBytes + additional;
        }

        /// <summary>
        /// Passes on the writer's result, so a failed write stops both the slicing and the main
        /// loop.
        /// </summary>
        private static bool TryWriteSoundFragment(ChunkedWriter windowedStreamWriter, McFlvWriter mcFlvWriter,
                                                  IReferencedBytes fragment, DateTime frameTimestamp)
        {
            byte[] pessBytes = mcFlvWriter.GetSoundTagBytes(fragment, frameTimestamp);
            if (!windowedStreamWriter.Write(pessBytes, 0, pessBytes.Length, false))
                return false;
            return true;
        }

        /// <summary>
        /// A timestamp tag comes before every video tag, and either write failing returns false.
        /// </summary>
        private static bool TryWriteVideoFrameWithTimestamp(ChunkedWriter windowedStreamWriter,
                                                            McFlvWriter mcFlvWriter, FrameRef frame, DateTime frameTimestamp)
        {
            byte[] tsBytes = mcFlvWriter.GetMelneDorTimestampTagBytes(frameTimestamp);
            if (!windowedStreamWriter.Write(tsBytes, 0, tsBytes.Length, false))
                return false;

            IReferencedBytes rawFrame = frame.FrameWrapper.UndecodedRefData;
            bool isIFrame = frame.FrameWrapper.IsIFrame();
            byte[] frameBytes = mcFlvWriter.GetVideoTagBytes(rawFrame, isIFrame, frameTimestamp);
            if (!windowedStreamWriter.Write(frameBytes, 0, frameBytes.Length, false))
                return false;
            return true;
        }

        /// <summary>
        /// The live channel is looked up again, and all queues under FramesQueueId are detached, in
        /// archive mode as well. The archive provider is disposed only if it was created.
        /// </summary>
        private void Release()
        {
            _gatewayRtChannelProvider
                .FindRealTimeCameraChannelForUser(_channelId, CurrentUser)
                .FullDetachFrameQueue(FramesQueueId);

            if (_archiveFramesProvider != null)
                _archiveFramesProvider.Dispose();
        }
    }
}
