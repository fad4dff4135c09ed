/*
 * Reports memory figures for the current process and for the machine. Process values come from one
 * lazily obtained Process object, which is refreshed before every read because it caches its
 * counters. Free physical memory is tried from a performance counter first and from a WMI query
 * second. Each provider returns -1 when it cannot answer, and -1 from both means unknown.
 * GetMemoryUsageText combines all the figures into one log line.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;

using JetBrains.Annotations;

using Dalledor.Diagnostics.Logs;

using Recar2.Shared;

#endregion

namespace Recar2.Core
{
    /// <summary>Информация о системных ресурсах.</summary>
    public static class SystemInfo
    {
        private static readonly ILog Log = LogManager.GetLog(typeof(SystemInfo));

        private static readonly ISystemMetricProvider<long>[] _freeMemoryProviders = new ISystemMetricProvider<long>[]
        {
            new FreeMemoryFromPerformanceCounter(),
            new FreeMemoryFromWMI()
        };

        /// <summary>
        /// Created on first use and shared by all methods; Refresh is called before each read so
        /// the values are current.
        /// </summary>
        private static readonly Lazy<Process> _process = new Lazy<Process>(Process.GetCurrentProcess);

        /// <summary>Получение объём памяти, выделенной для процесса, с учетом разделяемых страниц.</summary>
        public static long GetWorkingSet64()
        {
            _process.Value.Refresh();
            return _process.Value.WorkingSet64;
        }

        /// <summary>Получение объема памяти, выделенной для процесса и не используемой никаким другим процессом.</summary>
        public static long GetPrivateMemorySize64()
        {
            _process.Value.Refresh();
            return _process.Value.PrivateMemorySize64;
        }

        /// <summary>Получение объема виртуальной памяти, выделенной для процесса.</summary>
        public static long GetVirtualMemorySize64()
        {
            _process.Value.Refresh();
            return _process.Value.VirtualMemorySize64;
        }

        /// <summary>Получение объёма доступной физической памяти.</summary>
        public static long GetFreeMemory()
        {
            // Providers are asked in array order, and the first value other than -1 wins. Example:
            // a broken performance counter gives -1, so the WMI value is used.
            foreach (ISystemMetricProvider<long> provider in _freeMemoryProviders)
            {
                long value = provider.GetMetricValue();
                if (value != -1)
                {
                    return value;
                }
            }
            return -1;
        }

        public static String GetMemoryUsageText()
        {
            long free = GetFreeMemory();

            var curProc = _process.Value;
            curProc.Refresh();
            // Free memory is queried again for the text, so the printed value may differ slightly
            // from the one used for the -1 check. When no provider answered, ??? is shown instead.
            return string.Format(CultureInfo.InvariantCulture,
                                 "Memory usage: working set: {0:0.0} Mb, private: {1:0.0} Mb, virtual: {2:0.0} Mb, managed: {3:0.0} Mb. Free memory: {4} Mb.",
                                 curProc.WorkingSet64.Mb(),
                                 curProc.PrivateMemorySize64.Mb(),
                                 curProc.VirtualMemorySize64.Mb(),
                                 GC.GetTotalMemory(false).Mb(),
                                 free != -1 ? GetFreeMemory().Mb().ToString("0.0", CultureInfo.InvariantCulture) : "???");
        }

        /// <summary>Получение объёма доступной физической памяти в Windows XP.</summary>
        private sealed class FreeMemoryFromPerformanceCounter : ISystemMetricProvider<long>
        {
            /// <summary>
            /// Created on first use; the counter reports the available bytes of physical memory.
            /// </summary>
            private static readonly Lazy<PerformanceCounter> _prefomanceCounter = new Lazy<PerformanceCounter>(() => new PerformanceCounter("Memory", "Available Bytes"));

            /// <summary>
            /// Static, so once it is set every call returns -1 without touching the counter again
            /// for the rest of the process.
            /// </summary>
            private static bool _perfomaceCounterIsCorrupted;

            public long GetMetricValue()
            {
                if (_perfomaceCounterIsCorrupted)
                    return -1;

                try
                {
                    // Only InvalidOperationException disables the counter; other exceptions
                    // propagate to the caller.
                    return Convert.ToInt64(_prefomanceCounter.Value.NextValue());
                }
                catch (InvalidOperationException ex)
                {
                    // поправить счетчики здесь не получится (https://social.technet.microsoft.com/Forums/en-US/76e973af-793c-462d-8ed8-855a9e88bf92/windows-server-2003-r2-32-bit-performance-counters-corrupt?forum=winserverManagement)
                    // остается только возвращать -1
                    Log.Error("Windows performance counter is corrupted.", ex);
                    _perfomaceCounterIsCorrupted = true;
                }

                return -1;
            }
        }

        private sealed class FreeMemoryFromWMI : ISystemMetricProvider<long>
        {
            /// <summary>
            /// The searcher is built once and reused on every call.
            /// </summary>
            private static readonly Lazy<ManagementObjectSearcher> _searcher = new Lazy<ManagementObjectSearcher>(GetSearcher);

            private static ManagementObjectSearcher GetSearcher()
            {
                var query = new ObjectQuery("SELECT FreePhysicalMemory FROM CIM_OperatingSystem");

                return new ManagementObjectSearcher(
                    new ManagementScope(),
                    query,
                    new EnumerationOptions
                    {
                        // need available memory only for current state - see definition of immediately method
                        ReturnImmediately = true,
                        Rewindable = false
                    });
            }

            public long GetMetricValue()
            {
                // Returns after the first result object, and -1 if the query yields none.
                // Exceptions that IsCritical does not flag are swallowed and also give -1.
                try
                {
                    foreach (var managementObject in _searcher.Value.Get())
                    {
                        // 'FreePhysicalMemory' in Kbytes = 1024 bytes
                        return Convert.ToInt64(((ManagementObject)managementObject)["FreePhysicalMemory"]) * 1024;
                    }
                }
                catch (Exception e) when (!e.IsCritical()) { }

                return -1;
            }
        }

        /// <summary>
        /// Each provider returns -1 for a value it cannot get, which is the convention
        /// GetFreeMemory relies on.
        /// </summary>
        private interface ISystemMetricProvider<out T>
        {
            T GetMetricValue();
        }
    }
}
