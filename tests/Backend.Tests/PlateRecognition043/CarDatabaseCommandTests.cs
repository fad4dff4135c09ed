using System;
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
