using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Configurator
{
    /// <summary>What started the freezes monitor (the older shell starts it with its window).</summary>
    public enum FreezesMonitorStartType
    {
        StartConfigurator
    }

    /// <summary>
    /// Watches the UI thread of the program: a background thread asks the application's dispatcher to answer every
    /// second and logs each time it has not answered within the limit (the UI is frozen), and when it answers again.
    /// </summary>
    public static class FreezesMonitor
    {
        private const int CheckIntervalMs = 1000;
        private const int FreezeLimitMs = 5000;
        private static readonly object Sync = new object();
        private static Thread _thread;

        public static void Start(FreezesMonitorStartType startType)
        {
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            lock (Sync)
            {
                if (_thread != null)
                    return;
                _thread = new Thread(() => Watch(dispatcher, startType)) { IsBackground = true, Name = "Freezes monitor" };
                _thread.Start();
            }
        }

        private static void Watch(Dispatcher dispatcher, FreezesMonitorStartType startType)
        {
            var logger = LogManager.GetLogger("FreezesMonitor");
            while (!dispatcher.HasShutdownStarted)
            {
                var answered = new ManualResetEventSlim();
                var watch = Stopwatch.StartNew();
                dispatcher.BeginInvoke(new Action(answered.Set));
                if (!answered.Wait(FreezeLimitMs))
                {
                    logger.LogInfo($"{startType}: the UI thread has not answered for {FreezeLimitMs} ms");
                    while (!answered.Wait(FreezeLimitMs) && !dispatcher.HasShutdownStarted)
                    {
                    }
                    if (answered.IsSet)
                        logger.LogInfo($"{startType}: the UI thread answered again after {watch.ElapsedMilliseconds} ms");
                }
                Thread.Sleep(CheckIntervalMs);
            }
        }
    }
}
