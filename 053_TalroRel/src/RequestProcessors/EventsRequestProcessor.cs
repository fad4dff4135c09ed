/*
 * Streams events for one channel as a chunked multipart response for as long as the request runs.
 * After parsing the channel, device and user, Initialize attaches this instance's queue to the
 * user's real-time channel under _queuId and starts event processing. The loop waits up to one
 * second per dequeue and writes a part when the archive recording flag changes, or a default part
 * once IsElapsed(2500) holds for lastOkTime. Release detaches the queue in finally, whether the
 * loop ended normally or by an exception.
 */
namespace TalroRel.RequestProcessors
{
    using System;
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.Config;
    using Gardalor.RealTimeFrameProviding;

    [RawRequestProcessorRegInfo(NeedAuth = true, RequestName = "events", RequestProcessorType = typeof(EventsRequestProcessor))]
    internal class EventsRequestProcessor : RawRequestProcessor
    {
        /// <summary>
        /// The real-time channel fills this queue once AttachEventQueue has been called; the loop
        /// here is its only reader.
        /// </summary>
        private readonly DataQueue<CoreEvent> _eventQueue = new DataQueue<CoreEvent>(10);
        /// <summary>
        /// Initialize and Release must use the same key, so that Release detaches exactly the queue
        /// this instance attached.
        /// </summary>
        private readonly Guid _queuId = Guid.NewGuid();
        private readonly GatewayRtChannelProvider _gatewayRtChannelProvider;

        private RealTimeCameraChannel _rtChannel;
        private ResponseSerializer _responseSerializationHelper;

        public EventsRequestProcessor(RequestValidator requestValidator, IAuthorizator authorizator, IChannelsConfigReader channelsConfigReader, GatewayRtChannelProvider gatewayRtChannelProvider) : base(requestValidator, authorizator, channelsConfigReader)
        {
            _gatewayRtChannelProvider = gatewayRtChannelProvider;
        }

        protected override void AfterConstruct()
        {
            // Chunked, because the stream has no known length and runs until the request stops or
            // a write fails.
            ResponseStream.SendChunked = true;
            ResponseStream.ContentType = MultipartContentHelper.MultipartContentType;
            ResponseStream.AddHeader("Cache-Control", "no-cache,no-store,max-age=0,must-revalidate");
            ResponseStream.AddHeader("Pragma", "no-cache");
            ResponseStream.AddHeader("Expires", "Sat, 26 Jul 1997 05:00:00 GMT");
        }

        private bool ParseInputParameters()
        {
            if (!ParseParameterChannelId())
            {
                return false;
            }

            if (!ParseDeviceName())
            {
                return false;
            }

            return ParseUserInfo();
        }

        /// <summary>
        /// Needs the parsed channel id and the current user. If no channel is found, the call on
        /// _rtChannel throws; ProcessRequest logs the exception and still calls Release.
        /// </summary>
        private void Initialize()
        {
            _rtChannel = _gatewayRtChannelProvider.FindRealTimeCameraChannelForUser(GetChannelId(), CurrentUser);
            _rtChannel.AttachEventQueue(_queuId, _eventQueue);
            _rtChannel.StartEventsProcessing();
        }

        public override void ProcessRequest()
        {
            try
            {
                Request.InputStream.Close();
                if (!ParseInputParameters())
                {
                    return;
                }

                // Created before the loop starts because GetEventBytes uses it for every event.
                _responseSerializationHelper = ResponseSerializer.Create(ParsedQueryParams, Request.Headers, true);
                Initialize();
                using (var multipartStream = MultipartContentHelper.GetResposeMultipartStreamHandler(ResponseStream.OutputStream, 5, 0))
                {
                    // Starting from null means the first event that carries a ChannelState is
                    // always sent, because null differs from both true and false.
                    bool? oldArchiveRecState = null;
                    var lastOkTime = Environment.TickCount;
                    while (!Stopped)
                    {
                        // coreEvent can be null here; the ?. check below treats that like an event
                        // without a ChannelState.
                        var coreEvent = _eventQueue.Dequeue(1000);
                        byte[] eventBytes;
                        // A part is written only when the recording flag changes. For example, a
                        // sequence of true, true, false sends two parts.
                        if (coreEvent?.ChannelState != null && oldArchiveRecState != coreEvent.ChannelState.ArchiveRec)
                        {
                            oldArchiveRecState = coreEvent.ChannelState.ArchiveRec;
                            var archiveRecState = coreEvent.ChannelState.ArchiveRec ? ArchiveRecState.On : ArchiveRecState.Off;
                            eventBytes = GetEventBytes(new ArchiveRecChangedEvent { ArchiveRecState = archiveRecState });
                        }
                        else if (lastOkTime.IsElapsed(2500))
                        {
                            // When no state change arrives, the default bytes are sent once the
                            // 2500 ms check passes.
                            eventBytes = SendDefaultNullImage();
                        }
                        else
                        {
                            // When there is neither a change nor an elapsed interval, nothing is
                            // written and the next dequeue begins.
                            continue;
                        }

                        // A failed write ends the loop, after which finally detaches the queue.
                        if (!multipartStream.Write(eventBytes, 0, eventBytes.Length, false))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, "Error in receiving events");
            }
            finally
            {
                Release();
            }
        }

        /// <summary>
        /// Looks the channel up again by ChannelId rather than using _rtChannel, so it still works
        /// when Initialize failed before assigning it; ?. covers the case where no channel is
        /// found.
        /// </summary>
        private void Release()
        {
            var rtChannel = _gatewayRtChannelProvider.FindRealTimeCameraChannelForUser(ChannelId, CurrentUser);
            rtChannel?.DetachEventQueue(_queuId);
        }

        /// <summary>
        /// Joins the part header (content type, body length, event time) and the serialized body
        /// into one array. For example, an 80-byte header and a 120-byte body give a 200-byte array
        /// with the body starting at offset 80.
        /// </summary>
        private byte[] GetEventBytes(Event newEvent)
        {
            var bytesResponse = SerializeXml(newEvent, _responseSerializationHelper);
            var headerBytes = MultipartContentHelper.GetPartHeader("text/xml", bytesResponse.Length, newEvent.EventTime);
            var dataBytes = new byte[headerBytes.Length + bytesResponse.Length];
            Buffer.BlockCopy(headerBytes, 0, dataBytes, 0, headerBytes.Length);
            Buffer.BlockCopy(bytesResponse, 0, dataBytes, headerBytes.Length, bytesResponse.Length);
            return dataBytes;
        }
    }
}
