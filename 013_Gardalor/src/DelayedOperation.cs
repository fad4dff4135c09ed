using System;
using System.Threading;

namespace Gardalor.Component
{
    /// <summary>
    /// An action run once on a pool thread after a delay (RequestRunAfter), unless it is aborted first
    /// (RequestAbort). A new request replaces the pending one.
    /// </summary>
    public class DelayedOperation
    {
        private readonly string _name;
        private readonly Action _action;
        private readonly object _sync = new object();
        private Timer _timer;

        public DelayedOperation(string name, Action action)
        {
            _name = name;
            _action = action;
        }

        public void RequestRunAfter(int delayMs)
        {
            lock (_sync)
            {
                if (_timer != null)
                    _timer.Dispose();
                _timer = new Timer(Run, null, delayMs, Timeout.Infinite);
            }
        }

        public void RequestAbort()
        {
            lock (_sync)
            {
                if (_timer != null)
                    _timer.Dispose();
                _timer = null;
            }
        }

        private void Run(object state)
        {
            lock (_sync)
            {
                if (_timer == null)
                    return;
                _timer.Dispose();
                _timer = null;
            }
            try
            {
                _action();
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Delayed operation " + _name);
            }
        }
    }
}
