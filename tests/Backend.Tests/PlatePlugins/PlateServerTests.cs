using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Backend.Tests.MainServer041;
using Backend.Tests.PlateRecognition048;
using Gardalor.Config;
using Gardalor.Util;
using PlateRecognition.Client;
using PlateRecognition.Client.Common;
using PlateRecognition.Client.ImportExport;
using PlateRecognition.Common;
using PlateRecognition.Common.Settings.AutoMarshal;
using Xunit;

namespace Backend.Tests.PlatePlugins
{
    /// <summary>
    /// The plate plug-ins in the main server (behind its licence check, MainServer041's LicensedServer): loaded by its
    /// plug-in host from the Plugins folder, their analysts created by its channels on the stand-in camera, and the car
    /// database commands of a client served by the analyst of a channel.
    /// </summary>
    [Collection("Plate engine")]
    public class PlateServerTests
    {
        private static readonly Guid AutoMarshal = new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31");
        private static readonly Guid Calvara = new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9");
        private static readonly string[] Common = { "048_PlateRecognition.dll", "043_Common.dll" };

        private readonly PlateEngineInstall _engine;

        public PlateServerTests(PlateEngineInstall engine)
        {
            _engine = engine;
        }

        [Fact]
        public void The_AutoMarshal_Light_analyst_of_a_channel_is_stopped_by_the_engine_s_dongle_check()
        {
            using (var folder = new ServerFolder())
            {
                ServerPlugins.AddPlugins(folder, Common.Concat(new[] { "046_part.dll", "Recar2.dll", "JetBrains.Annotations.dll" }).ToArray());
                var channel = folder.AddChannel(string.Empty, AutoMarshal);
                channel.AnalystsSettings[AutoMarshal] = SerializationHelper.Serialize(new AutoMarshalChannelSettings());
                folder.Config.PluginSettings[AutoMarshal] = SerializationHelper.Serialize(new AutoMarshalGeneralSettings());
                using (var server = new LicensedServer(folder))
                {
                    var log = ServerPlugins.WaitForLog(folder, "did not start", 30);
                    Assert.Contains("AutoVprsAnalyst did not start", log);
                    Assert.Contains("GuardantNotDetected", log);
                    Assert.Empty(server.Server.Analysts(channel.Id));
                }
            }
        }

        [Fact]
        public void The_Calvara_analyst_runs_on_a_channel_s_frames_until_the_engine_s_HASP_key_is_not_found()
        {
            using (var folder = new ServerFolder())
            {
                var channel = CalvaraChannel(folder, AutoVPRSPlugin.ChannelSettings.Default());
                using (var server = new LicensedServer(folder))
                {
                    Assert.Equal(new[] { "PlateRecognitionAnalyst" }, server.Server.Analysts(channel.Id));
                    var log = ServerPlugins.WaitForLog(folder, "HASP key not found", 40);
                    Assert.Contains("HASP key not found", log);
                    Assert.True(server.Server.AnalysedFrames(channel.Id) > 0);
                    Assert.Empty(server.Server.ArchivedEvents(channel.Id));
                }
            }
        }

        [Fact]
        public void A_client_s_car_database_commands_are_served_by_the_analyst_of_a_channel()
        {
            using (var folder = new ServerFolder())
            {
                var channel = CalvaraChannel(folder, new AutoVPRSPlugin.ChannelSettings());
                CarDatabaseFolder();
                using (var server = new LicensedServer(folder))
                {
                    var cars = new CarDatabaseRemoteProvider(channel.Id, Calvara, ServerPlugins.ClientToolSet(server));
                    var group = new CarGroup(Guid.NewGuid(), "Staff " + Guid.NewGuid().ToString("N").Substring(0, 6), 0xFF0000, intercept: true);
                    var record = new CarRecord { LicensePlateNumber = "A" + new Random().Next(100, 999) + "BC77", CarModel = "Lada", CarOwnerFirstName = "Ivan" };
                    record.Groups.Add(group);

                    cars.AddGroupAsync(group).Wait();
                    cars.AddRecordAsync(record).Wait();
                    record.CarModel = "Volga";
                    cars.UpdateRecordAsync(record).Wait();
                    cars.RemoveGroupAsync(group).Wait();
                    var stored = cars.GetRecordsAsync().Result.Single(r => r.Id == record.Id);
                    Assert.Equal(new[] { record.LicensePlateNumber, "Ivan", "Volga" }, new[] { stored.LicensePlateNumber, stored.CarOwnerFirstName, stored.CarModel });
                    Assert.Empty(stored.Groups);
                    Assert.DoesNotContain(cars.GetGroupsAsync().Result, g => g.Id == group.Id);
                    cars.RemoveRecordAsync(record).Wait();
                    var again = Assert.Throws<AggregateException>(() => cars.RemoveRecordAsync(record).Wait());
                    Assert.IsType<CarCommandProcessingException>(again.InnerException);
                }
            }
        }

        /// <summary>A car database in memory, as the client's window reaches it.</summary>
        private sealed class Cars : ICarDatabaseRemoteProvider
        {
            public readonly List<CarRecord> Records = new List<CarRecord>();
            public readonly List<CarGroup> Groups = new List<CarGroup>();
            public Task<List<CarRecord>> GetRecordsAsync() { return Task.FromResult(Records.ToList()); }
            public Task AddRecordAsync(CarRecord carRecord) { Records.Add(carRecord); return Task.CompletedTask; }
            public Task RemoveRecordAsync(CarRecord carRecord) { throw new NotSupportedException(); }
            public Task UpdateRecordAsync(CarRecord carRecord) { throw new NotSupportedException(); }
            public Task<List<CarGroup>> GetGroupsAsync() { return Task.FromResult(Groups.ToList()); }
            public Task AddGroupAsync(CarGroup carGroup) { Groups.Add(carGroup); return Task.CompletedTask; }
            public Task RemoveGroupAsync(CarGroup carGroup) { throw new NotSupportedException(); }
            public Task UpdateGroupAsync(CarGroup carGroup) { throw new NotSupportedException(); }
        }

        [Fact]
        public void A_car_database_exported_to_a_file_is_imported_back_from_it()
        {
            var path = Path.Combine(Path.GetTempPath(), "cars-" + Guid.NewGuid() + ".csv");
            var fileName = typeof(CarDatabaseExporter).GetField("_fullPathFileName", BindingFlags.NonPublic | BindingFlags.Instance);
            var source = new Cars();
            source.Records.Add(new CarRecord { LicensePlateNumber = "A123BC77", CarModel = "Lada", CarColor = "Red", AdditionalInfo = "Gate 2;\r\nnight" });
            var target = new Cars();
            try
            {
                var exporter = new CarDatabaseExporter(source);
                fileName.SetValue(exporter, path);
                Assert.True(exporter.ExportAsync().Result);
                // The file as an editor leaves it, with a blank last line.
                File.AppendAllText(path, Environment.NewLine);
                var importer = new CarDatabaseImporter(target);
                typeof(CarDatabaseImporter).GetField("_fullPathFileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(importer, path);
                Assert.True(importer.ImportAsync().Result);
            }
            finally
            {
                File.Delete(path);
            }

            var record = Assert.Single(target.Records);
            Assert.Equal(new[] { "A123BC77", "Lada", "Red", "Gate 2   night" }, new[] { record.LicensePlateNumber, record.CarModel, record.CarColor, record.AdditionalInfo });
        }

        /// <summary>The Calvara SDK installed, its plug-in in the server's folder and its analyst on a channel.</summary>
        private SecChannel CalvaraChannel(ServerFolder folder, AutoVPRSPlugin.ChannelSettings settings)
        {
            _engine.InstallCalvaraSdk(new PlateTestHost(_engine.Folder));
            ServerPlugins.AddPlugins(folder, Common.Concat(new[] { "052_AutoVPRSPlugin.dll" }).ToArray());
            var channel = folder.AddChannel(string.Empty, Calvara);
            channel.AnalystsSettings[Calvara] = SerializationHelper.Serialize(settings);
            folder.Config.PluginSettings[Calvara] = SerializationHelper.Serialize(new AutoVPRSPlugin.GeneralSettings { Password = PlateEngineInstall.FirebirdPassword });
            return channel;
        }

        /// <summary>
        /// The plug-ins' configuration folder of the server (its CommonApplicationConfigPath/AutoVPRS), where the Firebird
        /// server, under its own user, writes the car database (README: "Car database of the plate plug-ins").
        /// </summary>
        internal static void CarDatabaseFolder()
        {
            var config = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizontConfig", "AutoVPRS")).FullName;
            using (var chmod = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", "777 \"" + config + "\"") { UseShellExecute = false }))
                chmod.WaitForExit();
        }
    }
}
