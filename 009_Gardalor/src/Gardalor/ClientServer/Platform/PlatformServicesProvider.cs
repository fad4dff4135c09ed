using System;
using System.Diagnostics;
using System.IO;
using Gardalor.PlatformDependent.SystemClock;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// The services of the machine that the server's processors use: writers for long answers, the system clock,
    /// restart and shutdown of the machine. One instance serves the whole server.
    /// </summary>
    public class PlatformServicesProvider : IService, IPlatformServicesProvider
    {
        private readonly ChunkedResponseWriterFactory _writerFactory = new ChunkedResponseWriterFactory();
        private readonly PerformanceCountersHandler _performanceCountersHandler = new PerformanceCountersHandler();
        private readonly TcpRangesService _tcpRangesService = new TcpRangesService();

        public PerformanceCountersHandler PerformanceCountersHandler
        {
            get { return _performanceCountersHandler; }
        }

        public TcpRangesService TcpRangesService
        {
            get { return _tcpRangesService; }
        }

        /// <summary>The client that sends requests on to the other servers of the system.</summary>
        public ProxyClient GetProxyClient()
        {
            return new ProxyClient();
        }

        public ChunkedResponseWriterFactory GetStreamWriterFactory()
        {
            return _writerFactory;
        }

        public SystemClockService CreateSystemClock()
        {
            return new SystemClockService();
        }

        internal HttpRequestClient CreateHttpRequestClient()
        {
            return new HttpRequestClient();
        }

        public SystemControlService GetSystemControlService()
        {
            return new SystemControlService();
        }

        public Gardalor.PlatformDependent.PerfomanceCounters.PerformanceInfo GetPerformanceInfo()
        {
            return new Gardalor.PlatformDependent.PerfomanceCounters.PerformanceInfo();
        }

        public Gardalor.PlatformDependent.PerfomanceCounters.PerformCountersInfo GetPerformCountersInfo()
        {
            return new Gardalor.PlatformDependent.PerfomanceCounters.PerformCountersInfo();
        }

        public global::DiskDriveService GetDiskDriveService()
        {
            return new global::DiskDriveService();
        }

        public ArchiveDriveService GetArchiveDriveService()
        {
            return new ArchiveDriveService();
        }

        public SystemConfigurationService OpenSystemConfigurationService()
        {
            return new SystemConfigurationService();
        }

        public PlatformEnvironmentService OpenEnvironmentService()
        {
            return new PlatformEnvironmentService();
        }

        public ManagedProcessService OpenManagedProcessService()
        {
            return new ManagedProcessService();
        }

        public Gardalor.PlatformDependent.SystemDeviceInfo.SystemServices GetServices()
        {
            return new Gardalor.PlatformDependent.SystemDeviceInfo.SystemServices();
        }
    }

    /// <summary>The machine's drives, as the archive drive checks see them.</summary>
    public class ArchiveDriveService
    {
        public DriveInfo[] CreateDrivesList()
        {
            return DriveInfo.GetDrives();
        }

        /// <summary>The drive that holds <paramref name="path"/> (by its root).</summary>
        public DriveInfo CreateADiskObject(string path)
        {
            return new DriveInfo(Path.GetPathRoot(path));
        }
    }

    /// <summary>What the platform that the server runs on gives an update of the server.</summary>
    public class PlatformEnvironmentService
    {
        /// <summary>The folder of the data of all users of an Android box; empty on a computer, which has none.</summary>
        public string GetAllUserAndroidDataStorageFolder()
        {
            return string.Empty;
        }

        /// <summary>The extension of the update packages (archives of binaries) that this platform unpacks.</summary>
        public string GetBinaryArchiveExtension()
        {
            return "zip";
        }
    }

    /// <summary>Makes the writers of long answers (see ChunkedWriter).</summary>
    public class ChunkedResponseWriterFactory
    {
        public ChunkedWriter CreateChunkedWriter(Stream stream, int bufferedBlocks, int timeoutMs)
        {
            return new ChunkedWriter(stream, bufferedBlocks, timeoutMs);
        }
    }

    /// <summary>Restarts or shuts down the machine at once, with the system's own command.</summary>
    public class SystemControlService
    {
        public void ForceRestart()
        {
            Run(IsWindows ? "shutdown" : "shutdown", IsWindows ? "/r /f /t 0" : "-r now");
        }

        public void ForceShutdown()
        {
            Run(IsWindows ? "shutdown" : "shutdown", IsWindows ? "/s /f /t 0" : "-h now");
        }

        internal static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        internal static void Run(string file, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                process.WaitForExit();
        }
    }
}

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Whether this server runs a temporary archive (one that is not kept). Nothing in the program sets a server up
    /// that way: every server keeps its archive, so its new archive drives are written as lasting ones.
    /// </summary>
    public static class TemporalServerHelper
    {
        public static bool IsTemporalServer()
        {
            return false;
        }
    }
}
