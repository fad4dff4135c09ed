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
    }
}
