using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Backend.Tests.MainServer041;
using Configurator.ServerUpdate;
using Configurator.ServerUpdate.FileSystem;
using Gardalor;
using Gardalor.FileSystem;
using Gardalor.Server;
using Gardalor.ServerUpdate;
using Xunit;

namespace Backend.Tests.Configurator005c
{
    /// <summary>
    /// The server update's packing and unpacking as ServersUpdateModel joins them: the common installer unpacked by
    /// UpdateUnpacker (innounp, here its stand-in), then one package per server type packed by UpdatePacketPreparer.
    /// </summary>
    public class ServerUpdateTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "upd005c_" + Guid.NewGuid().ToString("N"));
        private readonly string _unpacked;
        private readonly string _prepared;

        public ServerUpdateTests()
        {
            _unpacked = Path.Combine(_root, "CommonInstallerFiles");
            _prepared = Path.Combine(_root, "PreparedUpdatePackages");
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private UpdatePacketPreparer Preparer()
        {
            return new UpdatePacketPreparer(new DirectoryWrapper(_unpacked), new DirectoryWrapper(_prepared), new FileArchiver());
        }

        /// <summary>The files of an unpacked common installer: its metadata names one installer per server type.</summary>
        private void WriteUnpackedInstaller(params string[] skipped)
        {
            Directory.CreateDirectory(_unpacked);
            var items = new[] { "Server", "Standalone" }.SelectMany(t => new[] { "X64", "X86" }.Select(p =>
                "<InstallerItems InstallationType=\"" + t + "\" Platform=\"" + p + "\"><InstallerItem>" + t + " " + p + " installer.exe</InstallerItem></InstallerItems>"));
            File.WriteAllText(Path.Combine(_unpacked, UpdatePackageComposer.CommonInstallerMetadataFileName), "<CommonInstaller>" + string.Concat(items) + "</CommonInstaller>");
            var files = new[] { "Server X64 installer.exe", "Server X86 installer.exe", "Standalone X64 installer.exe", "Standalone X86 installer.exe",
                UpdatePackageComposer.UpdaterExeFileName, UpdatePackageComposer.UpdaterCommonFileName, UpdatePackageComposer.ClientUpdateInstallerFileName };
            foreach (var file in files.Except(skipped))
                File.WriteAllText(Path.Combine(_unpacked, file), file);
        }

        [Fact]
        public void Prepare_PacksOnePackagePerServerType_AndAFreshPreparerFindsThem()
        {
            WriteUnpackedInstaller();

            var preparer = Preparer();
            preparer.PrepareAllPackagesAsync("2.5.1", ServerEditions.Lite, true).Wait();

            Assert.True(preparer.IsPackagesReady);
            var package = preparer.GetPreparedPackage(AvailableServerTypes.StandaloneX86Lite);
            using (var zip = ZipFile.OpenRead(package.FullPath))
            {
                var names = zip.Entries.Select(e => e.Name).OrderBy(n => n).ToList();
                var metadataName = "Update_" + new UpdatePackageMetadata { ServerType = AvailableServerTypes.StandaloneX86Lite, Version = "2.5.1" } + ".xml";
                Assert.Equal(new[] { "Standalone X86 installer.exe", UpdatePackageComposer.UpdaterExeFileName, UpdatePackageComposer.ClientUpdateInstallerFileName,
                    metadataName, UpdatePackageComposer.UpdaterCommonFileName }.OrderBy(n => n), names);
                using (var reader = new StreamReader(zip.GetEntry(metadataName).Open()))
                    Assert.Equal(AvailableServerTypes.StandaloneX86Lite, UpdatePackageMetadata.CreateFromXmlString(reader.ReadToEnd()).ServerType);
            }

            // The model's start: packages prepared before are taken again when they form one full set.
            var again = Preparer();
            Assert.True(again.SearchReadyPackages());
            Assert.Equal("2.5.1", again.PreparedPackagesVersion);
            Assert.Equal(ServerEditions.Lite, again.PreparedPackegesProductType);
            Assert.Equal(package.FullPath, again.GetPreparedPackage(AvailableServerTypes.StandaloneX86Lite).FullPath);
        }

        [Fact]
        public void Prepare_FailsWithoutAServerTypesInstaller_AndSearchRefusesMixedVersions()
        {
            WriteUnpackedInstaller("Server X86 installer.exe");
            var preparer = Preparer();
            Assert.Throws<GardalorException>(() => { try { preparer.PrepareAllPackagesAsync("2.5.1", ServerEditions.Lite, false).Wait(); } catch (AggregateException e) { throw e.InnerException; } });
            Assert.False(preparer.IsPackagesReady);
            Assert.Throws<MessageException>(() => preparer.GetPreparedPackage(AvailableServerTypes.ServerX64Lite));

            WriteUnpackedInstaller();
            Preparer().PrepareAllPackagesAsync("2.5.1", ServerEditions.Lite, false).Wait();
            var one = Directory.GetFiles(_prepared).First();
            File.Move(one, one.Replace("_2.5.1.upkg", "_2.5.0.upkg"));
            Assert.False(Preparer().SearchReadyPackages());
        }

        [Fact]
        public void AServerCanBeUpdatedToANewerMajorVersion_WhoseMinorIsLower()
        {
            Assert.True(VersionLogicHelper.CanUpdateToVersion("2.3", "3.1"));
            Assert.False(VersionLogicHelper.CanUpdateToVersion("3.1", "2.3"));
        }

        /// <summary>An installer as the stand-in of innounp reads it (a zip of the installer's files).</summary>
        private string WriteInstaller(string appName, string version)
        {
            var path = Path.Combine(_root, "common installer.exe");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("install_script.iss").Open()))
                    writer.Write("[Setup]\r\nAppName=" + appName + "\r\nAppVersion=" + version + "\r\n");
                using (var writer = new StreamWriter(zip.CreateEntry(UpdatePackageComposer.CommonInstallerMetadataFileName).Open()))
                    writer.Write("<CommonInstaller />");
            }
            return path;
        }

        [Fact]
        public void Unpack_GivesTheInstallersVersion_OrRefusesAnotherEdition()
        {
            var installer = WriteInstaller("CallevelGorizont Ultra", "3.1.0");
            string version = null;
            UpdateUnpackException error = null;
            var unpacker = new UpdateUnpacker(_unpacked, ServerEditions.Ultra);
            unpacker.UpdateUnpackSuccess += v => version = v;
            unpacker.UpdateUnpackError += e => error = e;

            unpacker.Unpack(installer);

            Assert.Null(error);
            Assert.Equal("3.1.0", version);
            Assert.True(File.Exists(Path.Combine(_unpacked, "install_script.iss")));
            Assert.Equal(UnpackUpdatingState.Idle, unpacker.CurrentUpdatingState);

            var lite = new UpdateUnpacker(_unpacked, ServerEditions.Lite);
            lite.UpdateUnpackError += e => error = e;
            lite.Unpack(installer);

            Assert.Equal(UnpackUpdatingError.IncorrectProductType, error.UnpackUpdatingError);
            Assert.False(Directory.Exists(_unpacked));
        }

        [Fact]
        public void Send_PushesThePackageInPieces_IntoTheServersUpdateFolder_AndAnOperatorIsRefused()
        {
            var package = Path.Combine(_root, "ServerX64Lite_2.5.1.upkg");
            var bytes = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray(); // three pieces
            File.WriteAllBytes(package, bytes);
            // The main server as the README starts it, on this machine: its update processor takes the package.
            using (var folder = new ServerFolder())
            using (new RunningServer(folder))
            {
                var secServer = folder.Config.Servers[0];
                var sender = new ServerUpdatePacketSender();
                SendPacketToServerResult completed = null;
                var progress = new System.Collections.Generic.List<int>();
                sender.SendingCompleted += r => completed = r;
                sender.ProgressChanged += p => progress.Add(p.Progress);

                sender.SendUpdatePacketToServerAsync(secServer, AuthInfo.CreateFromStrings("admin", MD5Helper.MD5Hash("admin")), new FileWrapper(package)).Wait();

                Assert.Equal(secServer.Id, completed.TargetServerId);
                Assert.Equal(new[] { 43, 87, 100 }, progress);
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder.Path, "Update", Path.GetFileName(package))));

                var refused = Assert.Throws<AggregateException>(() => new ServerUpdatePacketSender()
                    .SendUpdatePacketToServerAsync(secServer, AuthInfo.CreateFromStrings(ServerFolder.UserName, MD5Helper.MD5Hash(ServerFolder.Password)), new FileWrapper(package)).Wait());
                Assert.IsType<McException>(refused.InnerException);
            }
        }
    }
}
