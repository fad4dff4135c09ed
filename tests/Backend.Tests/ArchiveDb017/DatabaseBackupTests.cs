using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FirebirdSql.Data.FirebirdClient;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.NewArchive;
using Xunit;

namespace Backend.Tests.ArchiveDb017
{
    public class DatabaseBackupTests : IDisposable
    {
        private readonly string _folder = FirebirdServer.NewFolder();
        private readonly ArchiveOnFolder _archive;
        private readonly DatabaseBackupper _backupper;
        private readonly string _databasePath;

        public DatabaseBackupTests()
        {
            _archive = new ArchiveOnFolder(_folder);
            var config = new ArchiveConfig();
            config.FirebirdConfig.Ip = "localhost";
            config.FirebirdConfig.Port = 3050;
            config.FirebirdConfig.User = "SYSDBA";
            config.FirebirdConfig.Password = FirebirdServer.Password;
            config.FirebirdConfig.IsLocalDatabaseStorage = true;
            config.FirebirdConfig.Pooling = false;
            config.FirebirdConfig.ServiceName = "FirebirdServerDefaultInstance";
            _backupper = new DatabaseBackupper(_archive, config);
            _databasePath = _backupper.GetArchivePath("fdb");
        }

        public void Dispose()
        {
            FbConnection.ClearAllPools();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        [Fact]
        public void BackupThenRestoreBringsBackTheRowsOfADamagedDatabase()
        {
            CreateDatabaseWithRows(3);
            var files = new BackupFileSet(_databasePath);
            Assert.False(_backupper.NeedsRestore(files));

            Assert.True(_backupper.CreateBackup(files));
            Assert.Equal(1, files.CountBackups());
            FbConnection.ClearAllPools();
            File.WriteAllBytes(_databasePath, new byte[64 * 1024]);
            Assert.True(_backupper.NeedsRestore(files));

            Assert.True(_backupper.RestoreBackup(files));
            Assert.True(files.TryRestoreFromRestoreFile());
            Assert.True(_backupper.VerifyDatabaseFile(_databasePath));
            Assert.Equal(3, CountRows());
        }

        [Fact]
        public void NeedsRestoreFollowsTheFilesOfTheSet()
        {
            var files = new BackupFileSet(_databasePath);
            // Nothing at all: nothing to restore from.
            Assert.False(_backupper.NeedsRestore(files));

            CreateDatabaseWithRows(1);
            Assert.True(_backupper.CreateBackup(files));
            FbConnection.ClearAllPools();
            // The live file is gone but a backup stands.
            File.Move(_databasePath, _databasePath + ".moved");
            Assert.True(_backupper.NeedsRestore(files));
            File.Move(_databasePath + ".moved", _databasePath);
            Assert.False(_backupper.NeedsRestore(files));

            // A damaged copy set aside that is larger than the live file: the live file was cut short.
            File.WriteAllBytes(files.CryptedFilePath, new byte[new FileInfo(_databasePath).Length + 1]);
            Assert.True(_backupper.NeedsRestore(files));
        }

        [Fact]
        public void BackupAndRestoreReportFailureWithoutTheirFiles()
        {
            var files = new BackupFileSet(_databasePath);
            Assert.False(_backupper.CreateBackup(files));
            Assert.False(_backupper.RestoreBackup(files));
            Assert.False(_backupper.VerifyDatabaseFile(_databasePath));
        }

        [Fact]
        public void BackupManagerBacksUpADayAfterTheLastBackupAndTestRestoresIt()
        {
            CreateDatabaseWithRows(2);
            var files = new BackupFileSet(_databasePath);
            Assert.True(_backupper.CreateBackup(files));
            string firstBackup = files.GetLatestBackupPath();
            File.SetCreationTimeUtc(firstBackup, DateTime.UtcNow.AddDays(-2));
            File.SetLastWriteTimeUtc(firstBackup, DateTime.UtcNow.AddDays(-2));

            var manager = new DatabaseBackupManager(_backupper, new BackupFileSource(new BackupFileType("fdb")));
            bool failed = false;
            manager.BackupFailed += () => failed = true;
            manager.Start();
            try
            {
                // The new level is kept only when its test restore opened; the restore file goes after.
                Assert.True(SpinWait.SpinUntil(() => files.CountBackups() == 2 && !files.RestoreFileExists, 30000));
            }
            finally
            {
                Assert.True(manager.WaitForExit(15000));
            }
            Assert.False(failed);
        }

        [Fact]
        public void BackupManagerStopsAndRaisesBackupFailedForADamagedDatabase()
        {
            File.WriteAllBytes(_databasePath, new byte[64 * 1024]);
            var manager = new DatabaseBackupManager(_backupper, new BackupFileSource(new BackupFileType("fdb")));
            var failed = new ManualResetEventSlim();
            manager.BackupFailed += () => failed.Set();
            manager.Start();
            Assert.True(failed.Wait(30000));
            Assert.True(manager.WaitForExit(5000));
            Assert.Equal(0, new BackupFileSet(_databasePath).CountBackups());
        }

        [Fact]
        public void BackupManagerStartsAgainAfterItsThreadEnded()
        {
            File.WriteAllBytes(_databasePath, new byte[64 * 1024]);
            var manager = new DatabaseBackupManager(_backupper, new BackupFileSource(new BackupFileType("fdb")));
            var failed = new SemaphoreSlim(0);
            manager.BackupFailed += () => failed.Release();
            manager.Start();
            Assert.True(failed.Wait(30000));
            // The thread ends right after BackupFailed.
            Thread.Sleep(1000);
            manager.Start();
            Assert.True(failed.Wait(30000));
            Assert.True(manager.WaitForExit(5000));
        }

        [Fact]
        public void BackupManagerStartedAgainAfterATimedOutWaitKeepsOneWorker()
        {
            File.WriteAllBytes(_databasePath, new byte[64 * 1024]);
            var manager = new DatabaseBackupManager(_backupper, new BackupFileSource(new BackupFileType("fdb")));
            var failed = new SemaphoreSlim(0);
            manager.BackupFailed += () => failed.Release();
            manager.Start();
            // The worker sleeps 5 s before its first check, so the join times out.
            Thread.Sleep(1000);
            Assert.False(manager.WaitForExit(100));
            manager.Start();
            Assert.True(failed.Wait(30000));
            // Each worker raises BackupFailed once for the damaged file before it ends.
            Assert.False(failed.Wait(10000));
            Assert.True(manager.WaitForExit(5000));
        }

        [Fact]
        public void DeletingTheLatestBackupWithNoBackupDeletesNothing()
        {
            File.WriteAllBytes(_databasePath, new byte[16]);
            var files = new BackupFileSet(_databasePath);
            Assert.True(files.TryDeleteLatestBackup(0));
            Assert.True(files.DatabaseExists);
        }

        [Fact]
        public void DeletingTheDamagedCopyWithNoWaitDeletesIt()
        {
            var files = new BackupFileSet(_databasePath);
            File.WriteAllBytes(files.CryptedFilePath, new byte[16]);
            Assert.True(files.TryDeleteCryptedFile(0));
            Assert.False(files.CryptedFileExists);
        }

        [Fact]
        public void RestorerGivesUpWhenTheFirebirdServiceCannotBeRestarted()
        {
            File.WriteAllBytes(_databasePath, new byte[64 * 1024]);
            var restorer = new DatabaseRestorer(_backupper, new BackupFileSource(new BackupFileType("fdb")));
            Assert.False(restorer.RestoreDatabaseFiles(10000));
            Assert.False(new BackupFileSet(_databasePath).CryptedFileExists);
        }

        [Fact]
        public void NbackupGetsTheAccountOfTheSettingsOutsideItsArguments()
        {
            File.WriteAllBytes(_databasePath, new byte[16]);
            string tool = Path.Combine(_folder, "nbackup");
            File.WriteAllText(tool, "#!/bin/sh\nprintf '%s\\n' \"$@\" \"$ISC_USER\" \"$ISC_PASSWORD\" > \"$0.out\"\n");
            using (Process chmod = Process.Start(new ProcessStartInfo("chmod", "+x \"" + tool + "\"") { UseShellExecute = false }))
                chmod.WaitForExit();
            var config = new ArchiveConfig();
            config.FirebirdConfig.NbackupPath = tool;
            var files = new BackupFileSet(_databasePath);

            Assert.True(new FirebirdBackupService(_archive, config).CreateBackup(files));
            Assert.Equal(new[] { "-B", "0", _databasePath, files.GetNextBackupPath(), "SYSDBA", "masterkey" },
                File.ReadAllLines(tool + ".out"));
        }

        private void CreateDatabaseWithRows(int rows)
        {
            string cs = FirebirdServer.ConnectionString(_databasePath);
            TrackSearchProcedure.CreateDatabase(cs);
            using (var connection = new FbConnection(cs))
            {
                connection.Open();
                for (int i = 0; i < rows; i++)
                    using (var cmd = new FbCommand("insert into MOTIONOBJECTS (ID, TIMESTMP) values (@id, @t)", connection))
                    {
                        cmd.Parameters.Add(new FbParameter("@id", FbDbType.Guid) { Value = Guid.NewGuid() });
                        cmd.Parameters.Add(new FbParameter("@t", (long)i));
                        cmd.ExecuteNonQuery();
                    }
            }
            FbConnection.ClearAllPools();
        }

        private int CountRows()
        {
            using (var connection = new FbConnection(FirebirdServer.ConnectionString(_databasePath)))
            using (var cmd = new FbCommand("select count(*) from MOTIONOBJECTS", connection))
            {
                connection.Open();
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>The archive as the server hands it in: one database folder on one drive folder.</summary>
        private class ArchiveOnFolder : IArchiveManager
        {
            private readonly Guid _databaseFolder = Guid.NewGuid();
            private readonly ArchiveLogicDriveConfig _drive;

            public ArchiveOnFolder(string folder)
            {
                _drive = new ArchiveLogicDriveConfig { ArchiveBaseDirectory = folder };
            }

            public Guid CreateArchive(DateTime time, bool flag, ArchiveTypes type) => _databaseFolder;
            public ArchiveLogicDriveConfig GetDriveConfig(Guid driveId) => driveId == _databaseFolder ? _drive : null;
            public bool IsArchiving() => true;
            public bool TryGetDriveUsedBytes(Guid driveId, out long usedBytes) { usedBytes = 0; return false; }
            public void ApplyRetention(double days) { }
            public void Refresh() { }
            public void SetCutoffTime(DateTime time) { }
            public bool TryGetLastArchiveTime(Guid driveId, out DateTime time) { time = default(DateTime); return false; }
            public List<ArchiveLogicDrivePart> GetDriveParts() => new List<ArchiveLogicDrivePart>();
            public List<ArchiveLogicDrivePart> GetDriveParts(ArchiveTypes type) => new List<ArchiveLogicDrivePart>();
            public DateTime? GetDriveArchiveTime(Guid driveId) => null;
        }
    }
}
