using System;
using System.Collections.Generic;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// The info channel that a program beside the server (the gateway, a bridge) keeps open to it: the answer is the
    /// stream of the server's channels' events and recording states (InfoChannelEvent), as long as the program reads it.
    /// </summary>
    [Serializable]
    public class InfoChannelRequest : ServerRequest
    {
        public InfoChannelRequest(string serverUrl, AuthInfo authInfo)
            : base(serverUrl, authInfo)
        {
        }
    }

    /// <summary>
    /// What an info channel hands on of one channel: its event (none when only its state changed) and whether its archive
    /// records. The event goes serialized on its own: a plug-in's event is read where the plug-in's assembly is.
    /// </summary>
    [Serializable]
    public class InfoChannelEvent
    {
        private readonly byte[] _rawEvent;

        public InfoChannelEvent(Guid channelId, RawEvent rawEvent, bool archiveRec)
        {
            ChannelId = channelId;
            _rawEvent = rawEvent == null ? null : Util.SerializationHelper.Serialize(rawEvent);
            ArchiveRec = archiveRec;
        }

        public Guid ChannelId { get; private set; }

        public bool ArchiveRec { get; private set; }

        /// <summary>The event, null when only the state changed; throws when this program cannot read its type.</summary>
        public RawEvent GetRawEvent()
        {
            return _rawEvent == null ? null : (RawEvent)Util.SerializationHelper.Deserialize(_rawEvent);
        }
    }

    /// <summary>
    /// Serves an info channel: each live channel of the server that the user may watch gets an event queue of this
    /// processor; its events go to the client with the channel's recording state at the event, and the state alone
    /// goes when it changes (first of all at the start). Channels started later are taken up as they come.
    /// </summary>
    [RequestProcessorRegInfo(NeedAuth = true, NeedConfig = true, NeedLicense = true, NeedSameVersion = false)]
    internal class InfoChannelRequestProcessor : StreamedRequestProcessor<InfoChannelRequest, InfoChannelEvent>
    {
        private readonly Guid _id = Guid.NewGuid();
        private readonly RequestValidator _requestValidator;
        private readonly DataQueue<CoreEvent> _events = new DataQueue<CoreEvent>(DataQueueSize);
        private readonly DataQueue<InfoChannelEvent> _answers = new DataQueue<InfoChannelEvent>(DataQueueSize);
        private readonly Dictionary<Guid, RealTimeCameraChannel> _channels = new Dictionary<Guid, RealTimeCameraChannel>();
        private readonly Dictionary<Guid, bool> _archiveRec = new Dictionary<Guid, bool>();

        public InfoChannelRequestProcessor(RequestValidator requestValidator)
        {
            _requestValidator = requestValidator;
            MaxSentObjects = DataQueueSize;
        }

        public override string ToString()
        {
            return "InfoChannelRequestProcessor";
        }

        protected override void _Initialize(InfoChannelRequest request)
        {
            queueReader = _answers;
        }

        protected override void _PrepareDataForSending(InfoChannelRequest request)
        {
            var provider = ServerContext.RtChannels;
            foreach (var channel in provider == null ? new RealTimeCameraChannel[0] : provider.GetAllRealTimeCameraChannels())
            {
                var id = channel.ChannelId;
                if (!_channels.ContainsKey(id))
                {
                    request.ChannelId = id;
                    if (_requestValidator.ValidateProxyRequest(request, ClientData) != null)
                        continue;
                    channel.AttachEventQueue(_id, _events);
                    _channels.Add(id, channel);
                }
                bool archiveRec = channel.State.ArchiveRec, sent;
                if (!_archiveRec.TryGetValue(id, out sent) || sent != archiveRec)
                {
                    _archiveRec[id] = archiveRec;
                    _answers.Enqueue(new InfoChannelEvent(id, null, archiveRec));
                }
            }
            CoreEvent coreEvent;
            while ((coreEvent = _events.Dequeue(0)) != null)
            {
                if (!coreEvent.IsSystemEvent)
                    _answers.Enqueue(new InfoChannelEvent(coreEvent.ChannelId, coreEvent.RawEvent, coreEvent.ChannelState != null && coreEvent.ChannelState.ArchiveRec));
            }
        }

        protected override bool _WorkDone
        {
            // The channel stays open until the client goes away.
            get { return false; }
        }

        protected override void _Release()
        {
            foreach (var channel in _channels.Values)
                channel.DetachEventQueue(_id);
            _channels.Clear();
        }
    }
}
