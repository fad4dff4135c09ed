using System;
using Gardalor.Archiving;
using Gardalor.NewArchive;

namespace Gardalor.ClientServer
{
    // The typed requests of the archive side, with the fields that the processors read.

    /// <summary>Asks for a channel's archive frames; the answer is a stream of FrameRef and then an ArchiveEndMark.</summary>
    [Serializable]
    public class ArchiveFramesRequest : ServerRequest
    {
        public ArchiveFramesRequest(string serverUrl, AuthInfo authInfo, ArchiveFramesReceiverParams receiverParams,
            int maxBufferedVideoFrames, ArchiveTypes archiveType)
            : base(serverUrl, receiverParams == null ? Guid.Empty : receiverParams.ChannelId, authInfo)
        {
            ReceiverParams = receiverParams;
            MaxBufferedVideoFrames = maxBufferedVideoFrames;
            ArchiveType = archiveType;
        }

        public ArchiveFramesReceiverParams ReceiverParams { get; set; }

        /// <summary>How many frames may wait for the client before the reading pauses.</summary>
        public int MaxBufferedVideoFrames { get; set; }

        public ArchiveTypes ArchiveType { get; set; }
    }

    /// <summary>Asks what the server's archive holds (ArchiveServerInfo).</summary>
    [Serializable]
    public class ArchiveServerInfoRequest : ServerRequest
    {
        public ArchiveServerInfoRequest(string serverUrl, AuthInfo authInfo, ArchiveChannelType archiveChannelType)
            : base(serverUrl, authInfo)
        {
            ArchiveChannelType = archiveChannelType;
        }

        public ArchiveChannelType ArchiveChannelType { get; set; }
    }

    /// <summary>Asks for the recorded fragments of a channel in an interval (VideoFragment[]).</summary>
    [Serializable]
    public class GetFragmentsIntervalRequest : ServerRequest
    {
        public GetFragmentsIntervalRequest(string serverUrl, Guid channelId, AuthInfo authInfo, DateTime fromTime, DateTime toTime,
            int maxObjectsNum, ArchiveTypes archiveType)
            : base(serverUrl, channelId, authInfo)
        {
            FromTime = fromTime;
            ToTime = toTime;
            MaxObjectsNum = maxObjectsNum;
            ArchiveType = archiveType;
        }

        public DateTime FromTime { get; set; }

        public DateTime ToTime { get; set; }

        public int MaxObjectsNum { get; set; }

        public ArchiveTypes ArchiveType { get; set; }
    }

    /// <summary>Asks for the recorded fragments of a channel around a time, roughly (VideoFragment[]).</summary>
    [Serializable]
    public class GetFragmentsRudeRequest : ServerRequest
    {
        public GetFragmentsRudeRequest(string serverUrl, Guid channelId, AuthInfo authInfo, DateTime queryTimeUtc,
            ArchiveTypes archiveType, Gardalor.NewArchive.MediaTypes mediaType)
            : base(serverUrl, channelId, authInfo)
        {
            QueryTimeUtc = queryTimeUtc;
            ArchiveType = archiveType;
            MediaType = mediaType;
        }

        public DateTime QueryTimeUtc { get; set; }

        public ArchiveTypes ArchiveType { get; set; }

        public Gardalor.NewArchive.MediaTypes MediaType { get; set; }
    }

    /// <summary>Asks for the special events that the options select (FindSpecialEventsResult).</summary>
    [Serializable]
    public class SpecialEventsRequest : ServerRequest
    {
        public SpecialEventsRequest(string serverUrl, AuthInfo authInfo, FindSpecialEventsOptions options)
            : base(serverUrl, authInfo)
        {
            Options = options;
        }

        public FindSpecialEventsOptions Options { get; set; }
    }
}
