using System;
using System.Collections.Generic;

namespace Gardalor.Analysis.BasicClasses
{
    /// <summary>Which analyst of which channel runs, and the time of the last frame it took.</summary>
    public class AnalystIdentity
    {
        public AnalystIdentity(string name, string kind, Guid channelId)
        {
            Name = name;
            Kind = kind;
            ChannelId = channelId;
        }

        public string Name { get; }

        public string Kind { get; }

        public Guid ChannelId { get; }

        public DateTime LastFrameTime { get; private set; }

        public void Update(DateTime frameTime)
        {
            LastFrameTime = frameTime;
        }
    }

    /// <summary>A channel's counter totals.</summary>
    public class CounterNode
    {
        public Guid Channel { get; set; }
        public long In { get; set; }
        public long Out { get; set; }
    }

    /// <summary>
    /// The counters' totals on their way to whoever shows the program's statistics: the last totals of each channel
    /// wait in a queue and are sent at most once a second, or at once when asked to.
    /// </summary>
    public class CounterStatistics
    {
        private static readonly TimeSpan SendInterval = TimeSpan.FromSeconds(1);
        private readonly Dictionary<Guid, CounterNode> _queue = new Dictionary<Guid, CounterNode>();
        private DateTime _lastSent = DateTime.MinValue;

        /// <summary>The totals sent, one node a channel.</summary>
        public event Action<IReadOnlyList<CounterNode>> Sent;

        public void Update(CounterNode node)
        {
            lock (_queue)
                _queue[node.Channel] = node;
        }

        public void SendQueue(bool force)
        {
            List<CounterNode> nodes;
            lock (_queue)
            {
                if (_queue.Count == 0 || !force && DateTime.UtcNow - _lastSent < SendInterval)
                    return;
                nodes = new List<CounterNode>(_queue.Values);
                _queue.Clear();
                _lastSent = DateTime.UtcNow;
            }
            Sent?.Invoke(nodes);
        }
    }

    public static class ArchiveHost
    {
        public static CounterStatistics Statistics { get; } = new CounterStatistics();
    }
}
