using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor.ClientServer;
using Gardalor.PlatformDependent.PerfomanceCounters.Exceptions;
using Gardalor.PlatformDependent.SystemDeviceInfo.Exceptions;

namespace Gardalor.PlatformDependent.PerfomanceCounters
{
    /// <summary>The machine's physical memory.</summary>
    public class MemoryStatus
    {
        public long TotalMemoryBytes { get; set; }

        public long AvailableMemoryBytes { get; set; }
    }

    /// <summary>Reads the machine's memory: /proc/meminfo on Linux, GlobalMemoryStatusEx on Windows.</summary>
    public class MemoryStatusReader
    {
        public MemoryStatus GetMemoryStatus()
        {
            try
            {
                return File.Exists("/proc/meminfo") ? ReadProcMeminfo() : ReadWindows();
            }
            catch (MemoryStatusReadException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new MemoryStatusReadException("The memory status can't be read", ex);
            }
        }

        private static MemoryStatus ReadProcMeminfo()
        {
            var values = File.ReadAllLines("/proc/meminfo")
                .Select(line => line.Split(new[] { ':' }, 2))
                .Where(parts => parts.Length == 2)
                .ToDictionary(parts => parts[0].Trim(), parts => long.Parse(parts[1].Trim().Split(' ')[0], CultureInfo.InvariantCulture) * 1024);
            long total, available;
            if (!values.TryGetValue("MemTotal", out total))
                throw new MemoryStatusReadException("/proc/meminfo has no MemTotal");
            if (!values.TryGetValue("MemAvailable", out available))
                values.TryGetValue("MemFree", out available);
            return new MemoryStatus { TotalMemoryBytes = total, AvailableMemoryBytes = available };
        }

        private static MemoryStatus ReadWindows()
        {
            var status = new MemoryStatusEx { Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            if (!GlobalMemoryStatusEx(ref status))
                throw new MemoryStatusReadException("GlobalMemoryStatusEx failed: " + Marshal.GetLastWin32Error());
            return new MemoryStatus { TotalMemoryBytes = (long)status.TotalPhys, AvailableMemoryBytes = (long)status.AvailPhys };
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatusEx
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

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);
    }

    /// <summary>The machine's performance as the server's information reports it.</summary>
    public class PerformanceInfo
    {
        public MemoryStatusReader GetMemoryStatusReader()
        {
            return new MemoryStatusReader();
        }
    }

    /// <summary>The drives of the machine.</summary>
    public class PerformCountersInfo
    {
        /// <summary>The drive with the name (e.g. "D:\" or "/"), or null when the machine has none.</summary>
        public DriveInfo GetDriveInfo(string driveName)
        {
            return DriveInfo.GetDrives().FirstOrDefault(d => string.Equals(d.Name.TrimEnd('\\', '/'), driveName.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase)
                                                             || (driveName == "/" && d.Name == "/"));
        }
    }

    public static class PerformanceInfoConverter
    {
        public static PerformServerInfo ConvertPerformance(MemoryStatusReader reader)
        {
            var status = reader.GetMemoryStatus();
            return new PerformServerInfo
            {
                TotalRamBytes = status.TotalMemoryBytes,
                AvailableRamBytes = status.AvailableMemoryBytes,
                MemoryLoadPercent = status.TotalMemoryBytes == 0 ? 0
                    : (int)Math.Round(100.0 * (status.TotalMemoryBytes - status.AvailableMemoryBytes) / status.TotalMemoryBytes)
            };
        }
    }
}

namespace Gardalor.PlatformDependent.PerfomanceCounters.Exceptions
{
    public class MemoryStatusReadException : GardalorException
    {
        public MemoryStatusReadException(string message) : base(message) { }

        public MemoryStatusReadException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Gardalor.PlatformDependent.SystemDeviceInfo
{
    /// <summary>The machine's processor: /proc/cpuinfo on Linux, the registry on Windows.</summary>
    public class CpuInfo
    {
        /// <summary>The processor's clock, in MHz.</summary>
        public double GetProcessorSpeed()
        {
            try
            {
                if (File.Exists("/proc/cpuinfo"))
                {
                    var line = File.ReadAllLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("cpu MHz", StringComparison.Ordinal));
                    if (line == null)
                        throw new CpuInfoException("/proc/cpuinfo has no clock");
                    return double.Parse(line.Split(':')[1].Trim(), CultureInfo.InvariantCulture);
                }
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    var value = key == null ? null : key.GetValue("~MHz");
                    if (value == null)
                        throw new CpuInfoException("The registry has no processor clock");
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }
            catch (CpuInfoException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CpuInfoException("The processor clock can't be read", ex);
            }
        }
    }

    /// <summary>The machine's devices.</summary>
    public class SystemServices
    {
        public CpuInfo GetDeviceInfoProvider()
        {
            return new CpuInfo();
        }
    }
}

namespace Gardalor.PlatformDependent.SystemDeviceInfo.Exceptions
{
    public class CpuInfoException : GardalorException
    {
        public CpuInfoException(string message) : base(message) { }

        public CpuInfoException(string message, Exception inner) : base(message, inner) { }
    }
}
