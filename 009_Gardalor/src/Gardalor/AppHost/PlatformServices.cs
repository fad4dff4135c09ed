using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Gardalor.ClientServer
{
    /// <summary>The machine's services that a program's builder and processors use (see PlatformServicesProvider).</summary>
    public interface IPlatformServicesProvider
    {
        PerformanceCountersHandler PerformanceCountersHandler { get; }

        TcpRangesService TcpRangesService { get; }
    }

    /// <summary>The program's and the machine's load.</summary>
    public class PerformanceCountersHandler
    {
        private readonly object _sync = new object();
        private TimeSpan _lastCpuTime;
        private DateTime _lastSample = DateTime.MinValue;
        private double _lastCpuUsage;

        /// <summary>This process's CPU use since the previous call (of all cores, in percent) and the machine's memory.</summary>
        public ProcessInfo GetProcessInfo()
        {
            using (var process = Process.GetCurrentProcess())
            {
                var counters = new PerformanceCounters
                {
                    ProcessCpuUsage = SampleCpuUsage(process.TotalProcessorTime),
                    ProcessWorkingSet = process.WorkingSet64,
                };
                ReadMemory(counters);
                return new ProcessInfo(process.Id, process.ProcessName, counters);
            }
        }

        private double SampleCpuUsage(TimeSpan cpuTime)
        {
            lock (_sync)
            {
                var now = DateTime.UtcNow;
                if (_lastSample != DateTime.MinValue)
                {
                    var wall = (now - _lastSample).TotalMilliseconds * Environment.ProcessorCount;
                    if (wall >= 100)
                        _lastCpuUsage = Math.Min(100, (cpuTime - _lastCpuTime).TotalMilliseconds * 100 / wall);
                    else
                        return _lastCpuUsage;
                }
                _lastSample = now;
                _lastCpuTime = cpuTime;
                return _lastCpuUsage;
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx status);

        /// <summary>Total and available memory in bytes (-1 where the machine does not tell).</summary>
        private static void ReadMemory(PerformanceCounters counters)
        {
            counters.TotalRam = -1;
            counters.AvailableRam = -1;
            try
            {
                if (File.Exists("/proc/meminfo"))
                {
                    foreach (var line in File.ReadAllLines("/proc/meminfo"))
                    {
                        var parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length < 2)
                            continue;
                        if (parts[0] == "MemTotal")
                            counters.TotalRam = long.Parse(parts[1]) * 1024;
                        else if (parts[0] == "MemAvailable")
                            counters.AvailableRam = long.Parse(parts[1]) * 1024;
                    }
                }
                else if (SystemControlService.IsWindows)
                {
                    var status = new MemoryStatusEx { Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
                    if (GlobalMemoryStatusEx(ref status))
                    {
                        counters.TotalRam = (long)status.TotalPhys;
                        counters.AvailableRam = (long)status.AvailPhys;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Reading the machine's memory");
            }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MemoryStatusEx
    {
        public uint Length;
        public uint MemoryLoad;
        public ulong TotalPhys;
        public ulong AvailPhys;
        public ulong TotalPageFile;
        public ulong AvailPageFile;
        public ulong TotalVirtual;
        public ulong AvailVirtual;
        public ulong AvailExtendedVirtual;
    }

    /// <summary>A process and its load.</summary>
    public class ProcessInfo
    {
        public ProcessInfo(int processId, string processName, PerformanceCounters performanceCounters)
        {
            ProcessId = processId;
            ProcessName = processName;
            PerformanceCounters = performanceCounters;
        }

        public int ProcessId { get; private set; }

        public string ProcessName { get; private set; }

        public PerformanceCounters PerformanceCounters { get; private set; }
    }

    public class PerformanceCounters
    {
        /// <summary>Percent of the machine's CPU time.</summary>
        public double ProcessCpuUsage { get; set; }

        /// <summary>The process's working set in bytes.</summary>
        public long ProcessWorkingSet { get; set; }

        /// <summary>Bytes, -1 when unknown.</summary>
        public long TotalRam { get; set; }

        /// <summary>Bytes, -1 when unknown.</summary>
        public long AvailableRam { get; set; }
    }

    /// <summary>Checks a program's port against the machine's range of dynamic (ephemeral) TCP ports.</summary>
    public class TcpRangesService
    {
        /// <summary>
        /// False, with a warning in the log, when the port lies in the range that the system hands out to outgoing
        /// connections, where another program may already hold it.
        /// </summary>
        public bool CheckRestictionsByOccupiedPort(int port, string portName)
        {
            int first, last;
            if (!TryGetDynamicRange(out first, out last) || port < first || port > last)
                return true;
            Logger.LogError(string.Format("{0} {1} lies in the dynamic port range {2}-{3}: another program may take it", portName, port, first, last));
            return false;
        }

        private static bool TryGetDynamicRange(out int first, out int last)
        {
            first = last = 0;
            const string linuxRange = "/proc/sys/net/ipv4/ip_local_port_range";
            try
            {
                if (File.Exists(linuxRange))
                {
                    var parts = File.ReadAllText(linuxRange).Split(new[] { ' ', '\t', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    first = int.Parse(parts[0]);
                    last = int.Parse(parts[1]);
                    return true;
                }
                if (SystemControlService.IsWindows)
                {
                    // "netsh int ipv4 show dynamicport tcp": Start Port : 49152, Number of Ports : 16384
                    var info = new ProcessStartInfo("netsh", "int ipv4 show dynamicport tcp") { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
                    using (var process = Process.Start(info))
                    {
                        var numbers = process.StandardOutput.ReadToEnd().Split('\n')
                            .Select(l => l.Split(':')).Where(p => p.Length == 2).Select(p => p[1].Trim()).ToList();
                        process.WaitForExit();
                        if (numbers.Count < 2)
                            return false;
                        first = int.Parse(numbers[0]);
                        last = first + int.Parse(numbers[1]) - 1;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Reading the dynamic port range");
            }
            return false;
        }
    }
}
