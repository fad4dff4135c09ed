using System;
using System.Collections.Concurrent;
using System.Threading;
using EvtaVel.Session;

namespace EvtaVel
{
    /// <summary>
    /// The worker's start, a console program in place of the WPF application that it ran in, so that it runs under
    /// Mono: the first argument is the id of the pool whose commands SessionManager reads. The main thread runs the
    /// actions handed to it (GardalorCommon.BeginInvokeIfRequired) until Shutdown, whose code the process returns.
    /// Inside namespace EvtaVel the sessions' calls to Application.Current.Shutdown come here.
    /// </summary>
    internal sealed class Application
    {
        private readonly BlockingCollection<Action> _actions = new BlockingCollection<Action>();
        private readonly Thread _thread = Thread.CurrentThread;
        private int _exitCode;

        public static Application Current { get; private set; }

        public static int Main(string[] args)
        {
            Current = new Application();
            using (var sessions = new SessionManager(Guid.Parse(args[0])))
            {
                sessions.Start();
                foreach (Action action in Current._actions.GetConsumingEnumerable())
                {
                    action();
                }
            }
            return Current._exitCode;
        }

        public bool CheckAccess() => Thread.CurrentThread == _thread;

        public void BeginInvoke(Action action) => _actions.Add(action);

        public void Shutdown(int exitCode)
        {
            _exitCode = exitCode;
            _actions.CompleteAdding();
        }
    }
}
