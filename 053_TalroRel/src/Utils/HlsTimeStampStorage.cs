using System;
using System.Collections.Generic;
using System.Linq;

namespace TalroRel.Utils
{
    /// <summary>
    /// When each HLS output (segment, playlist) was completed or last delivered (Environment.TickCount), and how
    /// long it stays available: lifeTimeSeconds from that moment.
    /// </summary>
    public class HlsTimeStampStorage
    {
        private readonly double _lifeTimeSeconds;
        private readonly Dictionary<string, int> _ticks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public HlsTimeStampStorage(double lifeTimeSeconds)
        {
            _lifeTimeSeconds = lifeTimeSeconds;
        }

        public void Add(string name)
        {
            SetStartTicks(name, Environment.TickCount);
        }

        public void SetStartTicks(string name, int ticks)
        {
            lock (_ticks)
                _ticks[name] = ticks;
        }

        /// <summary>Seconds left until the output expires; 0 when it expired or is unknown.</summary>
        public double GetLifeTimeSeconds(string name)
        {
            lock (_ticks)
            {
                int ticks;
                if (!_ticks.TryGetValue(name, out ticks))
                    return 0;
                return Math.Max(0, _lifeTimeSeconds - unchecked(Environment.TickCount - ticks) / 1000.0);
            }
        }

        /// <summary>Forgets the expired outputs and returns their names.</summary>
        public List<string> RemoveExpired()
        {
            lock (_ticks)
            {
                var expired = _ticks.Keys.Where(name => GetLifeTimeSeconds(name) <= 0).ToList();
                foreach (var name in expired)
                    _ticks.Remove(name);
                return expired;
            }
        }
    }
}
