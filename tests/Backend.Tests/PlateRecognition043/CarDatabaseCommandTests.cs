using System;
using System.Linq;
using Gardalor;
using Gardalor.Analysis;
using PlateRecognition.Commands;
using PlateRecognition.Common;
using Backend.Tests.PlateRecognition048;
using Xunit;

namespace Backend.Tests.PlateRecognition043
{
    [Collection("Plate engine")]
    public class CarDatabaseCommandTests
    {
        private readonly PlateEngineInstall _engine;

        public CarDatabaseCommandTests(PlateEngineInstall engine)
        {
            _engine = engine;
        }

        /// <summary>The Calvara analyst of a channel, created by the host, with its channel's recognition off.</summary>
        internal static VideoAnalyst CreateAnalyst(PlateEngineInstall engine, PlateTestHost host)
        {
            engine.InstallCalvaraSdk(host);
            host.Load("052_AutoVPRSPlugin");
            return host.CreateAnalyst(Guid.NewGuid(), new PluginSettings
            {
                channelSpecificSettings = new AutoVPRSPlugin.ChannelSettings(),
                generalSettings = new AutoVPRSPlugin.GeneralSettings { Password = PlateEngineInstall.FirebirdPassword },
            });
        }

        [Fact]
        public void The_client_s_car_commands_are_served_from_the_car_database()
        {
            var analyst = CreateAnalyst(_engine, new PlateTestHost(_engine.Folder));
            var group = new CarGroup(Guid.NewGuid(), "Staff " + Guid.NewGuid().ToString("N").Substring(0, 6), 0xFF0000, intercept: true);
            var record = new CarRecord { LicensePlateNumber = "A" + new Random().Next(100, 999) + "BC77", CarModel = "Lada", CarOwnerFirstName = "Ivan" };
            record.Groups.Add(group);

            Assert.False(((CarCommandResult)analyst.ProcessCommand(new AddGroupCommand(group))).IsCommandFail);
            Assert.False(((CarCommandResult)analyst.ProcessCommand(new AddRecordCommand(record))).IsCommandFail);
            var stored = ((GetRecordsComandResult)analyst.ProcessCommand(new GetRecordsComand())).Records.Single(r => r.Id == record.Id);
            Assert.Equal(record.LicensePlateNumber, stored.LicensePlateNumber);
            Assert.Equal("Ivan", stored.CarOwnerFirstName);
            Assert.True(stored.Groups.Single().Intercept);

            record.CarModel = "Volga";
            Assert.False(((CarCommandResult)analyst.ProcessCommand(new UpdateRecordCommand(record))).IsCommandFail);
            Assert.False(((CarCommandResult)analyst.ProcessCommand(new RemoveGroupCommand(group))).IsCommandFail);
            stored = ((GetRecordsComandResult)analyst.ProcessCommand(new GetRecordsComand())).Records.Single(r => r.Id == record.Id);
            Assert.Equal("Volga", stored.CarModel);
            Assert.Empty(stored.Groups);
            Assert.DoesNotContain(((GetGroupsCommandResult)analyst.ProcessCommand(new GetGroupsCommand())).Groups, g => g.Id == group.Id);

            Assert.False(((CarCommandResult)analyst.ProcessCommand(new RemoveRecordCommand(record))).IsCommandFail);
            analyst.Dispose();
        }

        [Fact]
        public void A_change_of_a_car_that_is_not_there_fails_and_other_commands_are_not_the_car_database_s()
        {
            var analyst = CreateAnalyst(_engine, new PlateTestHost(_engine.Folder));
            var missing = new CarRecord { LicensePlateNumber = "X000XX00" };

            Assert.True(((CarCommandResult)analyst.ProcessCommand(new UpdateRecordCommand(missing))).IsCommandFail);
            Assert.True(((CarCommandResult)analyst.ProcessCommand(new RemoveRecordCommand(missing))).IsCommandFail);
            Assert.Null(analyst.ProcessCommand("not a car command"));
            analyst.Dispose();
        }
    }
}
