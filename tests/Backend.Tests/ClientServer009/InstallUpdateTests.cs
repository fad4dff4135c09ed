using System;
using System.IO;
using System.Linq;
using System.Threading;
using Backend.Tests.MainServer041;
using Backend.Tests.Updater006;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Util;
using Xunit;

namespace Backend.Tests.ClientServer009
{
    /// <summary>
    /// The server's update from a package that the configurator sends (InstallUpdateRequest, in packets): the main server
    /// as the README starts it, as a recorder (appSettings Edition=Nvr, the edition that updates itself), unpacks the
    /// package and starts its updater (the outside programs' stand-in under the updater's name) with the arguments of
    /// the updater's NVR server update, then ends for the update.
    /// </summary>
    public class InstallUpdateTests
    {
        [Fact]
        public void A_recorder_s_update_package_starts_its_updater_with_the_nvr_update_s_arguments_and_the_server_ends()
        {
            var temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "update009-" + Guid.NewGuid().ToString("N"))).FullName;
            var journal = Path.Combine(temp, "journal.log");
            try
            {
                using (var folder = new ServerFolder())
                {
                    File.WriteAllText(Path.Combine(folder.Path, "041_ZenraRio.exe.config"),
                        "<configuration><appSettings><add key=\"Edition\" value=\"Nvr\" /></appSettings></configuration>");
                    using (var server = new RunningServer(folder, "TMPDIR=" + temp, "OUTSIDE_PROGRAMS_JOURNAL=" + journal))
                    {
                        var package = Package();
                        var half = package.Length / 2;
                        Assert.IsType<ServerTransferComplete>(Send(folder, package.Take(half).ToArray(), 0, true, false));
                        Assert.IsType<ServerTransferComplete>(Send(folder, package.Skip(half).ToArray(), half, false, true));

                        var updater = Path.Combine(temp, "CallevelGorizontUpdater");
                        var serverFolder = folder.Path + "/";
                        Assert.Equal("CallevelGorizontUpdater.exe -nvrmode -sourcefolder " + updater + "/New -backupfolder " + updater + "/Backup -destinationfolder " +
                                     serverFolder + " -pname " + serverFolder + "041_ZenraRio.exe -pwait 041_ZenraRio", WaitForLine(journal));
                        Assert.True(File.Exists(Path.Combine(updater, "Backup", "041_ZenraRio.exe")));
                        Assert.True(SpinWait.SpinUntil(() => server.HasExited, 30000));
                    }
                }
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }

        /// <summary>An update package: the updater (the stand-in) and the new version's folder.</summary>
        private static byte[] Package()
        {
            using (var zip = new Ionic.Zip.ZipFile())
            using (var stream = new MemoryStream())
            {
                zip.AddFile(UpdaterSandbox.StandIn, string.Empty).FileName = "CallevelGorizontUpdater.exe";
                zip.AddEntry("New/041_ZenraRio.exe", new byte[] { 1, 2, 3 });
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        private static object Send(ServerFolder folder, byte[] bytes, long offset, bool first, bool last)
        {
            var request = new InstallUpdateRequest("http://127.0.0.1:" + folder.Port + "/", AuthInfo.CreateFromStrings("admin", MD5Helper.MD5HashWithCheckEmpty("admin")))
            {
                Bytes = bytes, BytesOffset = offset, IsFirstPacket = first, IsLastPacket = last
            };
            using (var client = new ServerRequestClient(request) { TimeoutMs = 60000 })
                return client.Exec();
        }

        private static string WaitForLine(string journal)
        {
            SpinWait.SpinUntil(() => File.Exists(journal) && File.ReadAllText(journal).Contains("\n"), 30000);
            return File.ReadAllLines(journal).First();
        }
    }
}
