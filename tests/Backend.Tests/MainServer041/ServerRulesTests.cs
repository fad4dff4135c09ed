extern alias zenrario;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using WatchdogCommandType = zenrario::GardalorServer.Watchdog.WatchdogCommandType;

namespace Backend.Tests.MainServer041
{
    /// <summary>The rules under the server's watchdog (its commands, their CRC, the board's answers) and its start's file migration.</summary>
    public class ServerRulesTests
    {
        [Fact]
        public void Watchdog_commands_carry_the_ccitt_crc_of_their_bytes_and_answers_with_a_wrong_crc_are_errors()
        {
            Assert.Equal(0x29B1, zenrario::Crc16.ComputeCrc16(Encoding.ASCII.GetBytes("123456789")));

            var builder = new zenrario::WatchdogCommandBuilder();
            Assert.Equal(new byte[] { 0x01, 0x01, 0x01, 0xBC, 0xD8 }, builder.BuildSetValueCommand(0));
            Assert.Equal(new byte[] { 0x05, 0x00 }, builder.BuildRequestFive().Take(2).ToArray());

            var info = new zenrario::WatchdogResponse(new byte[] { 0x04, 0x01, 0x07, 0x8A, 0x53 });
            Assert.Equal(WatchdogCommandType.GetInfo, info.Type);
            Assert.Equal(7, info.Info.FirmwareVersion);
            Assert.True(new zenrario::WatchdogResponse(new byte[] { 0x05, 0x00, 0x00, 0x6C, 0x27 }).ResetStatus);
            Assert.Equal(WatchdogCommandType.Error, new zenrario::WatchdogResponse(new byte[] { 0x04, 0x01, 0x08, 0x8A, 0x53 }).Type);
            Assert.Throws<ArgumentException>(() => new zenrario::WatchdogResponse(new byte[] { 0x42, 0x00, 0x00, 0x00, 0x00 }));
        }

        [Fact]
        public void A_legacy_file_that_cannot_be_moved_stays_in_the_legacy_folder()
        {
            var legacy = Path.Combine(AppPaths.LegacyDataFolder, zenrario::Module.v<string>(963225242u));
            var name = Guid.NewGuid().ToString("N") + ".cfg";
            var taken = Path.Combine(AppPaths.GetConfigFolder(), name);
            Directory.CreateDirectory(legacy);
            Directory.CreateDirectory(AppPaths.GetConfigFolder());
            File.WriteAllText(Path.Combine(legacy, name), "old");
            File.WriteAllText(taken, "new");    // the move fails: the name is taken in the configuration folder
            try
            {
                zenrario::FileMigrator.Migrate();

                Assert.Equal("old", File.ReadAllText(Path.Combine(legacy, name)));
            }
            finally
            {
                File.Delete(taken);
                if (Directory.Exists(legacy))
                    Directory.Delete(legacy, true);
            }
        }

        [Fact]
        public void Applying_an_update_runs_the_updater_of_the_update_folder()
        {
            var manager = new zenrario::HikUpdateManager(null, null, null, null, null, null);

            var missing = Assert.Throws<FileNotFoundException>(() => manager.ApplyUpdate());

            Assert.Equal(Path.Combine(AppPaths.GetAppDirectory(), "Update", "CallevelGorizontUpdater.exe"), missing.Message);
        }
    }
}
