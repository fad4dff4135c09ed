/*
 * Reads a backup CommonConfig from a fixed file under the config storage directory, through a
 * cycled file keeper that is created once for the process.
 */
namespace TalroRel.Utils
{
    using System.IO;
    using Gardalor;
    using Gardalor.Util;
    using CommonConfig = Gardalor.Config.CommonConfig;

    public static class BackupConfigGetter
    {
        private static readonly string FilePath = Path.Combine(Path.Combine(CommonPaths.ConfigStorageDir, "ConfigStorageBackup"), "BackupConfig.CmnConf");

        private static readonly IMcLogger Logger = global::Logger.CreateLogger("Local_Backup_Getter");

        private static readonly CycledFileKeeper<CommonConfig> CommonConfigKeeper = new CycledFileKeeper<CommonConfig>(FilePath, Logger);

        /// <summary>
        /// Ignores TryGetData's success flag and returns whatever the out value holds, so callers
        /// must handle the value left by a failed read.
        /// </summary>
        public static CommonConfig TryGetBackupLocalConfig()
        {
            CommonConfigKeeper.TryGetData(out var commonConfig);
            return commonConfig;
        }
    }
}
