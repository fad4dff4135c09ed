/*
 * Streams raw, undecoded camera frames (and optionally sound) to an authenticated HTTP client as
 * one open-ended multipart response, either live from a camera channel or replayed from the
 * archive. ProcessRequest parses and checks the query, then Initialize connects the shared frame
 * queue to a source. A live channel attaches the queue to its video and optional sound streams,
 * while archive mode builds an ArchiveFramesProvider that fills the same queue. The loop waits on
 * the queue, dequeues each frame, prefixes a part header and writes it through a ChunkedWriter.
 * The finally block disposes the queue and calls Release, which detaches it and disposes the
 * archive provider.
 */
using System;
using System.Net;
using System.Text;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Localization;

namespace TalroRel.RequestProcessors
{
    [RawRequestProcessorRegInfo(RequestName = "video", RequestProcessorType = typeof(RawCommonVideoRequestProcessor), NeedAuth = true)]
    internal class RawCommonVideoRequestProcessor : CommonVideoChannelRequestProcessor
    {
        private readonly IArchiveFramesReceiverFabricS _archiveFramesReceiverFabricS;

        private readonly GatewayRtChannelProvider _channelProvider;

        /// <summary>
        /// Serves both as the per-iteration wait on the queue and as the ChunkedWriter timeout.
        /// </summary>
        private const int WaitAllTimeout = 1000;
        
        /// <summary>
        /// The counter is checked before it is incremented, so Quit is set on the 51st consecutive
        /// timed-out wait, about 51 seconds without any dequeued frame.
        /// </summary>
        private const int WaitActivityMaxCnt = 50;

        /// <summary>
        /// This one queue is fed by the live channel or the archive provider and drained by
        /// ProcessRequest. Release sets it to null, so nothing may use it after the finally block.
        /// </summary>
        private Gardalor.Queues.DependentAndSoundFrameQueue _queue;

        private StreamTypes _streamType;

        private ArchiveFramesProvider _archiveFramesProvider;

        private readonly ISoundFrameConverter _soundFrameConverter;

        public RawCommonVideoRequestProcessor(IRequestValidator requestValidator, IAuthorizator authorizator, IFrameDecodingService frameDecodingService, IArchiveFramesReceiverFabricS archiveFramesReceiverFabricS, IChannelsConfigReader channelsConfigReader, GatewayRtChannelProvider channelProvider)
            : base(requestValidator, authorizator, channelsConfigReader)
        {
            _archiveFramesReceiverFabricS = archiveFramesReceiverFabricS;
            _channelProvider = channelProvider;
            // The queue is created in the constructor, so each processor instance serves a single
            // request.
            _queue = new Gardalor.Queues.DependentAndSoundFrameQueue(MaxSoundQueueSize, 20);
            _soundFrameConverter = frameDecodingService.CreateSoundFrameConverter();
        }

        protected override void AfterConstruct()
        {
            Ctxt.SendChunked = true;
            // GetHeaderForContent writes this same boundary literal at the start of every part, so
            // the two must be changed together.
            Ctxt.ContentType = "multipart/x-mixed-replace; boundary=--myboundary";
            Ctxt.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
            Ctxt.AddHeader("Pragma", "no-cache");
            Ctxt.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
        }

        /// <summary>
        /// Runs inside ProcessRequest's try block after parsing, because it depends on ChannelId,
        /// CurrentUser, _streamType and the archive fields set there. Video and sound are attached
        /// under the same FramesQueueId, so one FullDetachFrameQueue in Release removes both.
        /// </summary>
        protected void Initialize()
        {
            if (!_isArchiveMode)
            {
                var realTimeCameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(ChannelId, CurrentUser);
                realTimeCameraChannel.AttachFrameQueue(_streamType == StreamTypes.Main ? Gardalor.IpDevices.ChannelStreamTypes.MainVideo : Gardalor.IpDevices.ChannelStreamTypes.AlternativeVideo, FramesQueueId, _queue);

                if (NeedPlaySound)
                {
                    realTimeCameraChannel.AttachFrameQueue(_streamType == StreamTypes.Main ? Gardalor.IpDevices.ChannelStreamTypes.MainSound : Gardalor.IpDevices.ChannelStreamTypes.AlternativeSound, FramesQueueId, _queue);
                }
            }
            else
            {
                var parameters = new ArchiveFramesParams(ChannelId, _archiveStartTime, CurrentUser, _archiveSpeed, _isForward, NeedPlaySound, SearchTypes.FULL);
                _archiveFramesProvider = new ArchiveFramesProvider(_archiveFramesReceiverFabricS, parameters, _queue);
            }
        }

        /// <summary>
        /// Looks the live channel up again even in archive mode. The null guard lets it run when no
        /// channel is found, and the provider check covers live mode.
        /// </summary>
        protected void Release()
        {
            var realTimeCameraChannel = _channelProvider.FindRealTimeCameraChannelForUser(ChannelId, CurrentUser);
            if(realTimeCameraChannel != null)
                realTimeCameraChannel.FullDetachFrameQueue(FramesQueueId);

            if (_archiveFramesProvider != null)
            {
                _archiveFramesProvider.Dispose();
            }
            _queue = null;
        }

        /// <summary>
        /// The placeholders are out of order on purpose: {0} boundary, {3} content type, {1}
        /// timestamp text, {2} length, {4} ToBinary value. For example, a 1200-byte fragment yields
        /// "Content-Length: 1200" followed by a blank line. Encoding.Default depends on the
        /// platform's code page.
        /// </summary>
        private static byte[] GetHeaderForContent(string contentType, int contentLength, DateTime timestamp)
        {
            const string headerFormat = "{0}\r\nContent-Type: {3}\r\nTimestamp: {1}\r\nContent-Length: {2}\r\nBinaryTimestamp: {4}\r\n\r\n";
            return Encoding.Default.GetBytes(string.Format(headerFormat, "--myboundary", timestamp, contentLength, contentType, timestamp.ToBinary())); 
        }

        /// <summary>
        /// The order matters: archive parameters are parsed only in archive mode, and the stream
        /// type is settled before the alternative-stream checks and CheckAccess run. Two paths
        /// select the alternative stream: the query value "alternative" (case-insensitive), or, in
        /// live mode only, a user group barred from the main stream. So the archive rejection can
        /// only come from the query.
        /// </summary>
        private bool ParseInputParameters()
        {
            if (!ParseChannel())
            {
                return false;
            }

            ParseArchiveMode();

            if (_isArchiveMode && !ParseArchiveParams())
            {
                return false;
            }
            
            if (!ParseCommonParams())
            {
                return false;
            }

            ParseSound();

            if (Params.ContainsKey("streamtype") && string.Compare(Params["streamtype"], "alternative", StringComparison.OrdinalIgnoreCase) == 0)
            {
                _streamType = StreamTypes.Alternative;
            }

            if (!_isArchiveMode && CurrentUser != null && CurrentUser.Group != null && !CurrentUser.Group.CanReceiveMainStream)
            {
                _streamType = StreamTypes.Alternative;
            }

            if(_isArchiveMode && _streamType == StreamTypes.Alternative)
            {
                SendHttpError("Alternative stream is not available in archive mode");
                return false;
            }

            if (!_isArchiveMode && _streamType == StreamTypes.Alternative && !SecChannel.UseAlternativeStream)
            {
                SendHttpError("Requested channel has no alternative stream");
                return false;
            }

            if (!CheckAccess())
            {
                return false;
            }

            ParseIsLocalRequest();

            return true;
        }

        public override void ProcessRequest()
        {
            if (!ParseInputParameters())
            {
                return;
            }

            // The request body is not used, so the input side is closed before streaming begins.
            CtxRequest.InputStream.Close();

            var waitForCommand = _queue.GetWaitHandle();

            var waitActivityCnt = 0;

            using (
                var sendTask =
                    new ChunkedWriter(Ctxt.OutputStream, IsLocalRequest ? 1 : 3, WaitAllTimeout))
            {
                try
                {
                    Initialize();

                    while (!Quit)
                    {
                        //ожидание наступления хоть одного события из отслеживаемых
                        if (!waitForCommand.WaitOne(WaitAllTimeout))
                        {
                            // A timeout does not skip the rest of the pass. Dequeue still runs
                            // below and may return null.
                            if (waitActivityCnt++ >= WaitActivityMaxCnt) //не было активности при отдаче данных - закрываем соединение
                            {
                                Quit = true;
                            }
                        }

                        using (var frameRef = _queue.Dequeue())
                        {
                            if (frameRef == null)
                            {
                                // Archive playback ends only when the provider reports the end and
                                // the queue is drained, so frames already queued are still sent.
                                // In live mode a null frame just loops again.
                                if (_archiveFramesProvider != null && _archiveFramesProvider.EndOfArchive && !_queue.HasData)
                                {
                                    var endOfArchiveBytes = Encoding.Default.GetBytes(GetMessageContent("End of archive"));
                                    sendTask.Write(endOfArchiveBytes, 0, endOfArchiveBytes.Length, false);
                                    break;
                                }
                                continue;
                            }
                            // Any dequeued frame counts as activity, even a sound frame the
                            // converter later drops.
                            waitActivityCnt = 0;

                            IReferencedBytes fragment;
                            if (frameRef.FrameWrapper.IsSoundFrame())
                            {
                                // A null sound fragment skips the frame without writing anything.
                                fragment = _soundFrameConverter.GetSoundFragment(frameRef);
                                if (fragment == null)
                                    continue;
                            }
                            else
                                fragment = GetVideoFragment(frameRef);

                            var headerBytes = GetHeaderForFragment(frameRef, fragment);
                            // Header and payload are joined into one buffer so each part is sent
                            // with a single Write call.
                            var destBytes = new byte[headerBytes.Length + fragment.Length];
                            Buffer.BlockCopy(headerBytes, 0, destBytes, 0, headerBytes.Length);
                            Buffer.BlockCopy(fragment.Buffer, fragment.Offset, destBytes, headerBytes.Length, fragment.Length);

                            // A failed write ends the loop on the next check of Quit.
                            if (!sendTask.Write(destBytes, 0, destBytes.Length, false))
                                Quit = true;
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
                finally
                {
                    // The queue is disposed before Release, which then drops the reference to it.
                    _queue.Dispose();
                    Release();
                }
            }
        }

        /// <summary>
        /// Returns null for a missing frame or wrapper. ProcessRequest does not check for this
        /// before using headerBytes.Length.
        /// </summary>
        private static byte[] GetHeaderForFragment(FrameRef frameRef, IReferencedBytes fragment)
        {
            if (frameRef == null)
            {
                return null;
            }

            var rawFrame = frameRef.FrameWrapper;
            if (rawFrame == null)
            {
                return null;
            }
            var contentType = GetContentType(rawFrame);

            return GetHeaderForContent(contentType, fragment.Length, rawFrame.TimeStamp);
        }

        /// <summary>
        /// Sound is tested first, then the video codecs in turn. Any frame that matches none of
        /// them is labelled as JPEG.
        /// </summary>
        private static string GetContentType(RawFrameWrapper rawFrame)
        {
            var contentType = "image/jpeg";
            if (rawFrame.IsSoundFrame())
                contentType = "audio, PCMU";
            else if (rawFrame.IsH264())
                contentType = rawFrame.IsIFrame() ? "video, h264, I-frame" : "video, h264, P-frame";
            else if (rawFrame.IsHevc())
                contentType = rawFrame.IsIFrame() ? "video, hevc, I-frame" : "video, hevc, P-frame";
            else if (rawFrame.IsMpeg4())
                contentType = rawFrame.IsIFrame() ? "video, mpeg4, I-frame" : "video, mpeg4, P-frame";
            else if (rawFrame.IsMxPeg())
                contentType = rawFrame.IsIFrame() ? "video, mxpeg, I-frame" : "video, mxpeg, P-frame";
            return contentType;
        }

        /// <summary>
        /// Video is sent exactly as received, with no decoding, so clients get the camera's own
        /// codec payload.
        /// </summary>
        private static IReferencedBytes GetVideoFragment(FrameRef frameRef)
        {
            return frameRef == null ? null : frameRef.FrameWrapper.UndecodedRefData;
        }
    }
}
