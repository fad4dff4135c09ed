/*
 * Holds the fixed settings for a live stream request: the channel id, whether sound is wanted, and
 * main or alternative stream. StreamFramesProvider uses them to choose which channel streams feed
 * its queue.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor.Config;

public class StreamFramesParams : IFramesProviderParams
{
    Guid _channelId;
    public Guid ChannelId
    {
        get { return _channelId; }
        private set { _channelId = value; }
    }

    bool _isSoundOn;
    public bool IsSoundOn
    {
        get { return _isSoundOn; }
        private set { _isSoundOn = value; }
    }

    Gardalor.StreamTypes _streamType;

    public Gardalor.StreamTypes StreamType
    {
        get { return _streamType; }
        private set { _streamType = value; }
    }

    public StreamFramesParams(Guid channelId,
        bool isSoundOn,
        Gardalor.StreamTypes streamType)
    {
        ChannelId = channelId;
        IsSoundOn = isSoundOn;
        StreamType = streamType;
    }
}
