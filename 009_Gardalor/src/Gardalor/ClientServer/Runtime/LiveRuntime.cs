using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer
{
    /// <summary>The multicast stream of a channel: the channel and its stream.</summary>
    public struct ExitMulticastParams : IEquatable<ExitMulticastParams>
    {
        public ExitMulticastParams(Guid channelId, StreamTypes streamType)
        {
            ChannelId = channelId;
            StreamType = streamType;
        }

        public Guid ChannelId { get; private set; }

        public StreamTypes StreamType { get; private set; }

        public bool Equals(ExitMulticastParams other)
        {
            return ChannelId == other.ChannelId && StreamType == other.StreamType;
        }

        public override bool Equals(object obj)
        {
            return obj is ExitMulticastParams && Equals((ExitMulticastParams)obj);
        }

        public override int GetHashCode()
        {
            return ChannelId.GetHashCode() ^ (int)StreamType;
        }
    }

    /// <summary>
    /// The clients of the server's multicast streams. The server joins a client when it starts sending a
    /// stream to it; when the last client leaves a stream, StreamLeft tells the server to stop sending it.
    /// </summary>
    public class MulticastManager
    {
        private readonly Dictionary<ExitMulticastParams, HashSet<Guid>> _clients = new Dictionary<ExitMulticastParams, HashSet<Guid>>();

        /// <summary>Raised when the last client has left a stream.</summary>
        public event Action<ExitMulticastParams> StreamLeft;

        public void JoinMulticast(ExitMulticastParams key, Guid clientId)
        {
            lock (_clients)
            {
                HashSet<Guid> clients;
                if (!_clients.TryGetValue(key, out clients))
                    _clients[key] = clients = new HashSet<Guid>();
                clients.Add(clientId);
            }
        }

        public void ExitMulticast(ExitMulticastParams key, Guid clientId)
        {
            lock (_clients)
            {
                HashSet<Guid> clients;
                if (!_clients.TryGetValue(key, out clients) || !clients.Remove(clientId) || clients.Count > 0)
                    return;
                _clients.Remove(key);
            }
            var handler = StreamLeft;
            if (handler != null)
                handler(key);
        }
    }

    /// <summary>The analysts of a channel, as a plug-in command reaches them.</summary>
    public interface IChannelPluginCommandTarget
    {
        /// <summary>Hands the command to the analyst of the plug-in; its answer, or null.</summary>
        object ExecuteCommand(Guid clientId, Guid pluginId, object command);
    }

    /// <summary>The server's channel analysers (its analyser manager implements it).</summary>
    public interface IChannelAnalyserProvider
    {
        /// <summary>The analyser of the channel, or null when the channel has none.</summary>
        IChannelPluginCommandTarget GetChannelAnalyzer(Guid channelId);
    }
}
