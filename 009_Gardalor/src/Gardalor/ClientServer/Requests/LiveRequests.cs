using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer
{
    // The typed requests of the live side (live frames, output sound, multicast, plug-in commands), with the
    // fields that the processors read.

    /// <summary>
    /// Asks for a channel's live video or sound; the answer is a stream of FrameRef. The video and the sound
    /// requests of one client viewer carry the same RequesterId.
    /// </summary>
    [Serializable]
    public class ProxyRequest : ServerRequest
    {
        public ProxyRequest(string serverUrl, Guid channelId, AuthInfo authInfo, Guid requesterId, bool isVideo, bool isAlternativeStream)
            : base(serverUrl, channelId, authInfo)
        {
            RequesterId = requesterId;
            IsVideo = isVideo;
            IsAlternativeStream = isAlternativeStream;
        }

        public Guid RequesterId { get; set; }

        /// <summary>Video; else sound.</summary>
        public bool IsVideo { get; set; }

        public bool IsAlternativeStream { get; set; }
    }

    /// <summary>Asks which codec the channel's camera takes the sound sent to its speaker in (OutputSoundCodec).</summary>
    [Serializable]
    public class GetOutputSoundCodecRequest : ServerRequest
    {
        public GetOutputSoundCodecRequest(string serverUrl, Guid channelId, AuthInfo authInfo)
            : base(serverUrl, channelId, authInfo)
        {
        }
    }

    /// <summary>A client leaves the multicast stream of a channel.</summary>
    [Serializable]
    public class ExitMulticastRequest : ServerRequest
    {
        public ExitMulticastRequest(string serverUrl, Guid channelId, AuthInfo authInfo, StreamTypes streamType, Guid clientId)
            : base(serverUrl, channelId, authInfo)
        {
            StreamType = streamType;
            ClientId = clientId;
        }

        public StreamTypes StreamType { get; set; }

        public Guid ClientId { get; set; }
    }

    /// <summary>A command of a client plug-in to the analysts of channels: a serialized object for the plug-in.</summary>
    [Serializable]
    public class PluginCommand
    {
        public PluginCommand(Guid clientId, Guid pluginId, List<Guid> channelIds, byte[] objectBytes)
        {
            ClientId = clientId;
            PluginId = pluginId;
            ChannelIds = channelIds;
            ObjectBytes = objectBytes;
        }

        public Guid ClientId { get; set; }

        public Guid PluginId { get; set; }

        public List<Guid> ChannelIds { get; set; }

        public byte[] ObjectBytes { get; set; }
    }

    /// <summary>Runs a plug-in command; the answer is the results by channel (Dictionary&lt;Guid, object&gt;).</summary>
    [Serializable]
    public class ExecutePluginCommandRequest : ServerRequest
    {
        public ExecutePluginCommandRequest(string serverUrl, AuthInfo authInfo, PluginCommand command)
            : base(serverUrl, authInfo)
        {
            Command = command;
        }

        public PluginCommand Command { get; set; }
    }

    /// <summary>The older form of ExecutePluginCommandRequest: the answer comes in chunks.</summary>
    [Serializable]
    public class PluginCommandRequest : ServerRequest
    {
        public PluginCommandRequest(string serverUrl, AuthInfo authInfo, PluginCommand command)
            : base(serverUrl, authInfo)
        {
            Command = command;
        }

        public PluginCommand Command { get; set; }
    }
}
