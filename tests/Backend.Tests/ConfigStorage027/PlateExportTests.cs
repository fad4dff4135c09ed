using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using AutoVPRSPlugin;
using AutoVPRSPlugin.Core.Events;
using Backend.Tests.MainServer041;
using Backend.Tests.PlatePlugins;
using Backend.Tests.PlateRecognition048;
using Gardalor.Config;
using Gardalor.Events;
using Gardalor.Util;
using Newtonsoft.Json.Linq;
using PlateRecognition;
using PlateRecognition.Common;
using Xunit;

namespace Backend.Tests.ConfigStorage027
{
    /// <summary>
    /// The plate export (/autovprs_export) of the main server (behind its licence check, MainServer041's LicensedServer),
    /// with the Calvara plug-in in its Plugins folder: a channel's plate events of the server's archive, each joined with
    /// its car's owner from the car database on the Firebird server.
    /// </summary>
    [Collection("Plate engine")]
    public class PlateExportTests
    {
        private static readonly Guid Calvara = new Guid("b102c212-4e53-3ba0-83a3-e761274bcba9");

        [Fact]
        public void The_export_answers_a_channel_s_plate_events_with_the_owners_of_their_cars()
        {
            using (var folder = new ServerFolder())
            {
                ServerPlugins.AddPlugins(folder, "048_PlateRecognition.dll", "043_Common.dll", "052_AutoVPRSPlugin.dll");
                var channel = folder.AddChannel(string.Empty);
                channel.AnalystsSettings[Calvara] = SerializationHelper.Serialize(new AutoVPRSPlugin.ChannelSettings { PluginUseDirection = true });
                var general = new AutoVPRSPlugin.GeneralSettings { Password = PlateEngineInstall.FirebirdPassword };
                folder.Config.PluginSettings[Calvara] = SerializationHelper.Serialize(general);
                PlateServerTests.CarDatabaseFolder();
                var cars = new CarDatabaseProvider(general, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CallevelGorizontConfig", "AutoVPRS", "cars.fdb"));
                var group = new CarGroup(Guid.NewGuid(), "Staff", 0xFF0000);
                var car = new CarRecord { LicensePlateNumber = "E" + new Random().Next(100, 999) + "KX77", CarOwnerSecondName = "Petrov", CarOwnerFirstName = "Ivan", CarOwnerThirdName = "Sergeevich" };
                car.Groups.Add(group);
                cars.AddGroup(group);
                cars.AddRecord(car);
                try
                {
                    using (var server = new LicensedServer(folder))
                    {
                        var time = DateTime.UtcNow.AddMinutes(-10);
                        server.Server.ArchiveEvent(channel.Id, new PlateRecognizedEvent(car.LicensePlateNumber, "", time, 0, 0, 0, 0, 0, 90, (int)Directions.In));
                        server.Server.ArchiveEvent(channel.Id, new PlateRecognizedEvent("B000OO00", "", time.AddSeconds(1), 0, 0, 0, 0, 0, 80, 0));
                        server.Server.ArchiveEvent(channel.Id, new PlateRecognizedEvent("A111AA11", "", time.AddHours(-1), 0, 0, 0, 0, 0, 80, 0));

                        var rows = JArray.Parse(Export(server, channel.Id, time.AddMinutes(-1), time.AddMinutes(1)));

                        Assert.Equal(new[] { car.LicensePlateNumber, "B000OO00" }, rows.Select(r => (string)r["Numberplate"]));
                        Assert.Equal(new[] { "Petrov", "Ivan", "Sergeevich", "Staff" }, new[] { "LastName", "FirstName", "PatronymicName", "Group" }.Select(f => (string)rows[0][f]));
                        Assert.Equal(EnumDescriptionUtils.GetEnumDescriptionFromIntValue(typeof(Directions), 1, Localization.LocalizationManager.Instance).ToString(), (string)rows[0]["Direction"]);
                        Assert.Equal(time.ToString("dd.MM.yyyy HH:mm:ss.fff"), (string)rows[0]["TimeUtc"]);
                        Assert.Equal("", (string)rows[1]["LastName"]);
                    }
                }
                finally
                {
                    cars.RemoveRecord(car);
                    cars.RemoveGroup(group);
                }
            }
        }

        private static string Export(LicensedServer server, Guid channelId, DateTime fromUtc, DateTime toUtc)
        {
            const string format = "yyyy-MM-dd-HH-mm-ss-fff";
            var request = (HttpWebRequest)WebRequest.Create(server.ServerUrl + "autovprs_export/?login=" + ServerFolder.UserName + "&password=" + ServerFolder.Password + "&channelid=" + channelId +
                "&starttime=" + fromUtc.ToLocalTime().ToString(format) + "&finishtime=" + toUtc.ToLocalTime().ToString(format));
            request.Timeout = 60000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }
    }
}
