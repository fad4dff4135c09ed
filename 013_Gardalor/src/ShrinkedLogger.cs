using System;
using System.Collections.Generic;

namespace Gardalor
{
    /// <summary>
    /// A logger that writes a message of one kind (its key) at most once per interval, so that a failure that
    /// repeats every poll does not flood the log; how many were left out goes with the next one written.
    /// Verbose (for the logger or one call) writes every message.
    /// </summary>
    public class ShrinkedLogger
    {
        private readonly IMcLogger _logger;
        private readonly TimeSpan _interval;
        private readonly bool _isVerbose;
        private readonly Dictionary<string, DateTime> _lastWritten = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, int> _skipped = new Dictionary<string, int>();

        public ShrinkedLogger(string loggerName, int intervalMs, bool isVerbose)
        {
            _logger = Logger.CreateLogger(loggerName);
            _interval = TimeSpan.FromMilliseconds(intervalMs);
            _isVerbose = isVerbose;
        }

        public void LogInfo(string message, string key, bool isVerbose)
        {
            int skipped;
            lock (_lastWritten)
            {
                DateTime last;
                var now = DateTime.UtcNow;
                if (!_isVerbose && !isVerbose && _lastWritten.TryGetValue(key, out last) && now - last < _interval)
                {
                    _skipped.TryGetValue(key, out skipped);
                    _skipped[key] = skipped + 1;
                    return;
                }
                _lastWritten[key] = now;
                _skipped.TryGetValue(key, out skipped);
                _skipped[key] = 0;
            }
            _logger.LogInfo(skipped > 0 ? string.Format("{0}: {1} (и ещё {2} таких же)", key, message, skipped) : key + ": " + message);
        }
    }
}
