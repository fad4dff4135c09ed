using System;
using System.Threading;

namespace Gardalor.Util
{
    /// <summary>Named background threads: CreateThread makes one, StartThread makes and starts it.</summary>
    public static class ThreadUtils
    {
        public static Thread CreateThread(ThreadStart start, string name, ThreadPriority priority = ThreadPriority.Normal)
        {
            return new Thread(start) { Name = name, IsBackground = true, Priority = priority };
        }

        public static Thread CreateThread(ParameterizedThreadStart start, string name, ThreadPriority priority = ThreadPriority.Normal)
        {
            return new Thread(start) { Name = name, IsBackground = true, Priority = priority };
        }

        public static Thread StartThread(ThreadStart start, string name, ThreadPriority priority = ThreadPriority.Normal)
        {
            var thread = CreateThread(start, name, priority);
            thread.Start();
            return thread;
        }

        public static Thread StartThread(ParameterizedThreadStart start, object parameter, string name, ThreadPriority priority = ThreadPriority.Normal)
        {
            var thread = CreateThread(start, name, priority);
            thread.Start(parameter);
            return thread;
        }

        /// <summary>Sleeps; a Thread.Interrupt of the sleeping thread ends it with ThreadInterruptedException.</summary>
        public static void SleepSmart(int millisecondsTimeout)
        {
            Thread.Sleep(millisecondsTimeout);
        }

        /// <summary>Wakes the thread from its wait or sleep and, if it has not ended a second later, aborts it.</summary>
        public static void SleepInterruptAndAbort(Thread thread)
        {
            thread.Interrupt();
            if (!thread.Join(1000))
                thread.Abort();
        }
    }
}
