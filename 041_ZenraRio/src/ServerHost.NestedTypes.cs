/*
 * Groups ServerHost's nested helpers. A license check compares the licensed product against the
 * brand names of the loaded camera plugins. A runner prepares archive info and starts the problem
 * reporter, and a validator checks the new config and the server's instance id. For statistics, a
 * timer handler on StatisticsState queues a StatisticsRunner, which reads the global frame
 * counters, logs their differences from the snapshots kept in that state, and then saves new
 * snapshots. An async helper starts the channel registry and logs any failure instead of passing
 * it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.Util;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter {
    private class BrandLicenseChecker {
        private readonly ProductTypes _allowedProduct;
        private readonly List<string> loadedCameraBrandNames;
        private readonly bool isBrandRunning;
        public BrandLicenseChecker(ProductTypes allowedProduct, List<string> loadedCameraBrandNames, bool brandRunning
        ) {
            _allowedProduct = allowedProduct;
            this.loadedCameraBrandNames = loadedCameraBrandNames;
            isBrandRunning = brandRunning;
        }
        /// <summary>
        /// Returns false in two cases: a brand is running while the product is Gvm, or the product
        /// is brand-limited and the loaded plugins are not all of its one mapped brand. For
        /// example, Axis with ["axis","axis"] passes and Axis with ["axis","onvif"] fails. A
        /// product that is neither limited nor Gvm passes without the list being read.
        /// </summary>
        public bool IsAllowedForLicense
        () {
            if (isBrandRunning && _allowedProduct == ProductTypes.Gvm
               ) {
                return false;
            }
            if (LimitedCameraVersion(_allowedProduct) && !LimitedVersionMathedToLoadedCameraPlugin(_allowedProduct)) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Being a key here is what makes a product brand-limited; the value is the exact plugin
        /// brand name that product requires.
        /// </summary>
        private static readonly Dictionary<ProductTypes, string> LicensedDevTypeMatch = new Dictionary<ProductTypes, string>
        {
            [ProductTypes.Arecont] = "arecont", [ProductTypes.Axis] = "axis", [ProductTypes.ONVIF] = "onvif", [ProductTypes.Panasonic] = "panasonic",
        }
     ;
        private bool LimitedCameraVersion
        (
           ProductTypes type) {
            return LicensedDevTypeMatch.Keys.Any(a => type == a);
        }
        /// <summary>
        /// This is only reached for keys of the map, so the indexer finds its key. All loaded names
        /// must be equal, and the first one must then match the mapped name exactly, including
        /// case.
        /// </summary>
        private bool LimitedVersionMathedToLoadedCameraPlugin(ProductTypes type) {
            if (HasDuplicateBrandName()) {
                return false;
            }
            string pluginBrandName = loadedCameraBrandNames[0]
           ;
            return LicensedDevTypeMatch[type] == pluginBrandName;
        }
        /// <summary>
        /// Returns true as soon as any name differs from the first, and false when all names are
        /// equal or there is only one. An empty list throws ApplicationException, so a limited
        /// product with no loaded plugins raises an exception rather than returning false.
        /// </summary>
        private bool HasDuplicateBrandName
        () {
            if (loadedCameraBrandNames.Count == 0) {
                throw new ApplicationException("Loaded camera plugins are not found.");
            }
            string firstPluginBrandName = loadedCameraBrandNames[0];
            for (int i = 1; i < loadedCameraBrandNames.Count; ++i) {
                if (loadedCameraBrandNames[i] != firstPluginBrandName
                   ) {
                    return true;
                }
            }
            return false;
        }

    }

    private sealed class ArchiveInfoRunner {
        public IArchiveLogger archiveLogger;
        public ServerHost host;

        /// <summary>
        /// Archive info is prepared before the request creator is built. The problem reporter
        /// starts only when the server state is not Started. Any failure is logged and reported
        /// through archiveLogger and is not passed on to the caller.
        /// </summary>
        internal void Run2() {
            try {
                host.PrepareArchiveInfo();
                IArchiveInfoRequestCreator requestCreator = new ServerAppArchiveInfoRequestCreator(host._singleServerConfigReader);
                if (host.serverStateHolder.GetState() != ServerStates.Started) {
                    host.problemReporter.Start(host.ServerId, host.GetCommonConfig2, requestCreator)
                   ;
                }
            }
            catch (Exception ex) {
                ErrorLog.LogException(ex, "ArchiveInfoRunner");
                archiveLogger.Log(1, "Archive info requests can not be started.");
            }
        }
    }

    private sealed class ConfigValidator {
        public CommonConfig newConfig;
        public ServerHost host;

        /// <summary>
        /// A null config is logged through the host's errorReporter and returns early, so the
        /// instance id is not checked in that case. Otherwise an empty Guid instance id throws
        /// GardalorException.
        /// </summary>
        internal void ValidateConfig() {
            if (newConfig == null)
            {
                FileOps.Exists(AppPaths.ConfigPath);
                host.errorReporter.Log(12, "Config can not be obtained.");
                return;
            }
            if (host.instanceId == Guid.Empty) {
                throw new GardalorException("config.ServerId is empty."
               );
            }
        }
    }

    /// <summary>
    /// Holds the counter values from the previous tick so that each tick can log differences. Note
    /// that lastFreeBytes holds the previous full-frame count. Only StatisticsRunner writes these
    /// fields, and it does so after logging.
    /// </summary>
    private sealed class StatisticsState {
        public int lastFreeBytes;
        public int lastFrameCount;
        public int lastShrinkedCount;
        public FrameRateCounter frameRateCounter;
        public FlowPerSecondStatistics avgShrinkedFramesSpeedIn5Sec;
        public FlowPerSecondStatistics avgShrinkedFramesSpeedIn30Sec;
        public IMcLogger logger;
        public int lastCurrentCount;
        public int lastTotalCount;
        public ServerHost host;

        /// <summary>
        /// Each tick creates a new runner and queues it on the thread pool. It reads
        /// host.archiveContext at tick time, and that value may be null.
        /// </summary>
        internal void OnTimerElapsed(object sender, EventArgs e) {
            ThreadPool.QueueUserWorkItem(new StatisticsRunner { statistics = this, frameSource = host.archiveContext }.ComputeStatistics);
        }
    }

    private sealed class StatisticsRunner {
        public ArchiveManager frameSource;
        public StatisticsState statistics;

        internal void ComputeStatistics(object state) {
            try {
                int incomingFrames = ChannelAnalyser2.IncomingFramesCount;
                int pushedFrames = ChannelAnalyser2.PushedFramesCount;
                int currentFrames = ChannelAnalyser2.GetCurrentFramesCount();
                // When frameSource is null, the full and net frame counts and the write speed all
                // fall back to zero.
                DiskUsageInfo diskUsage = frameSource != null ? frameSource.GetDiskUsageInfo() : null;
                int fullFrames = diskUsage != null ? diskUsage.GetFullFramesCount() : 0;
                int netFrames = diskUsage != null ? diskUsage.GetNetFramesCount() : 0;
                // The previous full count minus the current full count, plus the incoming frames
                // since the last tick. For example, full frames falling from 100 to 90 while
                // incoming frames rise from 500 to 520 gives 100 - 90 + 20 = 30.
                int duplicatedFrames = statistics.lastFreeBytes - fullFrames + (incomingFrames - statistics.lastFrameCount);
                int totalFrames = ArchiveManager.TotalFramesCount;
                // Dividing by 1,048,576 (2^20) expresses the written bytes in megabytes, which the
                // log prints with one decimal place.
                double dataArchiveWriteSpeed = frameSource != null ? frameSource.GetWrittenBytes() / 1.048576e+06 : 0d
               ;
                // The number of frames pushed since the last tick.
                int archivedFrames = pushedFrames - statistics.lastShrinkedCount;
                statistics.frameRateCounter.AddValue(dataArchiveWriteSpeed)
               ;
                statistics.avgShrinkedFramesSpeedIn5Sec.AddValueToFlow(archivedFrames);
                statistics.avgShrinkedFramesSpeedIn30Sec.AddValueToFlow(archivedFrames
               );
                double avgSpeed5Sec = statistics.avgShrinkedFramesSpeedIn5Sec.FlowPerSecond ?? 0d;
                double avgSpeed30Sec = statistics.avgShrinkedFramesSpeedIn30Sec.FlowPerSecond ?? 0d;
                statistics.logger.LogInfo(string.Format("{0}: all {1} (+{2}), archived {3}\n    (diffs from last archive frames (x4 -> 2019): {4}, full = {5}, net = {6})\n    (dups: {7} total)\n    (duplicated inc total: {8} shrinked, {9} duplicated)\n    (accidental incrementing thread concurr duplicates inc total: {10} shrinked, {11} duplicated)\n    (avg shrinked speed 5sec: {12}, avgspeed 30 sec: {13})\n    (daw={14:#0.0}Mb, iostats: {15})",
                    DateTime.Now.ToString("HH:mm:ss"),
                    currentFrames - statistics.lastCurrentCount,
                    incomingFrames - statistics.lastFrameCount,
                    archivedFrames,
                    fullFrames,
                    netFrames,
                    duplicatedFrames,
                    totalFrames - statistics.lastTotalCount,
                    ServerMetrics.DuplicatedShrinkedCount,
                    ServerMetrics.DuplicatedCount,
                    ServerMetrics.ConcurrentShrinkedCount,
                    ServerMetrics.ConcurrentDuplicatedCount,
                    avgSpeed5Sec,
                    avgSpeed30Sec,
                    dataArchiveWriteSpeed,
                    statistics.frameRateCounter.DebugStatistics()
                   ));
                // Snapshots are updated only after a successful log. If an earlier step throws,
                // the old snapshots stay, so the next tick's differences span both intervals.
                statistics.lastFrameCount = incomingFrames;
                statistics.lastShrinkedCount = pushedFrames;
                statistics.lastCurrentCount = currentFrames
               ;
                statistics.lastFreeBytes = fullFrames;
                statistics.lastTotalCount = totalFrames
               ;
            }
            catch (Exception e
               ) {
                // The exception is logged and swallowed, because an unhandled exception on a
                // thread-pool thread would end the process.
                ErrorLog.LogException(e, "LogFrameCountersTimerOnElapsed"
               );
            }
        }
    }

    /// <summary>
    /// Any exception from StartAsync is logged to the "ServerModule" logger and swallowed, so the
    /// returned task completes normally even when the registry fails to start.
    /// </summary>
    private async Task CommitChannelRegistryAsync
    () {
        try {
            await channelRegistry.StartAsync();
        }
        catch (Exception ex) {
            ErrorLog.GetModuleLogger("ServerModule").LogException(ex, "General");
        }

    }
}
