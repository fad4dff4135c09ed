using System;
using System.Threading;

namespace Common
{
    /// <summary>A one-shot timer whose action runs on a pool thread with its errors logged; Stop cancels it.</summary>
    public class ProtectedTimer
    {
        private readonly string _name;
        private readonly Action _action;
        private readonly object _sync = new object();
        private Timer _timer;

        public ProtectedTimer(string name, Action action)
        {
            _name = name;
            _action = action;
        }

        public void Start(int dueTimeMs)
        {
            lock (_sync)
            {
                if (_timer != null)
                    _timer.Dispose();
                _timer = new Timer(Run, null, dueTimeMs, Timeout.Infinite);
            }
        }

        public void Stop()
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
                Logger.LogException(e, "Timer " + _name);
            }
        }
    }

    /// <summary>Content types of the gateway's answers.</summary>
    public static class WebContentTypes
    {
        public const string Jpeg = "image/jpeg";
    }
}
