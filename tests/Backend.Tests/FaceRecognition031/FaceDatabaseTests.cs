extern alias face031;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Backend.Tests.ArchiveDb017;
using FaceRecognition.Commands;
using FaceRecognition.Common;
using FaceRecognition.Events;
using FaceRecognition.Settings;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.ScheduledReports;
using Gardalor.ScheduledReports.Common;
using Gardalor.ScheduledReports.ReportResults;
using Xunit;
using FaceChannelSettings = FaceRecognition.Settings.ChannelSettings;

namespace Backend.Tests.FaceRecognition031
{
    /// <summary>
    /// The face database (FRDatabase2.fdb on the Firebird server of .ci/run) as the face commands and
    /// the reports use it.
    /// </summary>
    [Collection("Face plug-in logger")]
    public class FaceDatabaseTests : IDisposable
    {
        private readonly string _folder = FirebirdServer.NewFolder();
        private readonly face031::ChannelTracker _tracker;
        private readonly FaceChannelHost _commands = new FaceChannelHost();
        private readonly FaceGroup _staff = new FaceGroup(Guid.NewGuid(), "Staff", 0x00FF00);
        private readonly FaceGroup _wanted = new FaceGroup(Guid.NewGuid(), "Wanted", 0xFF0000, intercept: true);

        public FaceDatabaseTests()
        {
            FaceRecognition.LogManager.LogMgr = Recorder<Gardalor.IMcLogger>.Create().Object;
            var config = new FaceDatabaseConfig(Path.Combine(_folder, "FRDatabase2.fdb")) { password = FirebirdServer.Password };
            _tracker = new face031::ChannelTracker(new face031::ChannelState(), new FaceCache(config, _commands));
            _commands.Initialize(new FaceChannelSettings(), null, null, null, _tracker);
        }

        public void Dispose()
        {
            FirebirdSql.Data.FirebirdClient.FbConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private T Run<T>(FaceCommand command) where T : FaceCommandResult
        {
            var result = Assert.IsType<T>(_commands.HandleCommandAsync(command, null).Result);
            Assert.False(result.IsCommandFail || result.IsModuleLoadingFail, result.ErrorMessage);
            return result;
        }

        private static FacePatterns Patterns(params byte[] indexes)
        {
            var patterns = new FacePatterns { PortraitIndex = indexes.Length - 1 };
            foreach (var index in indexes)
                patterns.Array.Add(new FacePattern(new ImageCompressed24Bit(new[] { index, (byte)1 }), null, new FaceCompressedIndex(new[] { index })));
            return patterns;
        }

        [Fact]
        public void GroupsAndPersonsEditedByCommandsAreReadBackAndSearched()
        {
            var anna = new FaceRecord { LastName = "Ivanova", FirstName = "Anna", AdditionalInfo = "Room 5", Groups = { _staff, _wanted } };
            Run<FaceCommandResult>(new AddGroupsCommand(new List<FaceGroup> { _staff, _wanted }));
            Run<PersonsCommandResult>(new AddPersonCommand(anna, Patterns(3, 4)));

            var again = (PersonsCommandResult)_commands.HandleCommandAsync(new AddPersonCommand(anna, Patterns(3)), null).Result;
            Assert.True(again.IsCommandFail);
            var storage = FaceRecognizerLocator.FaceRecognizerFactory.CreatePairedDataController("", Recorder<IFaceEngine>.Create(
                (name, args) => name == "GetIndexSerializer" ? new SameFirstByte() : null).Object, _tracker);
            Assert.Equal(anna.Id, storage.Identify(new byte[] { 4 }, 0.9, out _)?.Id);

            _staff.Name = "Team";
            Run<FaceCommandResult>(new UpdateGroupsCommand(new List<FaceGroup> { _staff }));
            anna.FirstName = "Anne";
            Run<PersonsCommandResult>(new UpdatePersonCommand(anna, null));
            Run<FaceCommandResult>(new RemoveGroupsCommand(new List<Guid> { _wanted.Id }));

            var person = Run<GetPersonsCommandResult>(new GetPersonsCommand()).Persons.Single();
            Assert.Equal(new[] { "Ivanova", "Anne", "Room 5" }, new[] { person.LastName, person.FirstName, person.AdditionalInfo });
            Assert.Equal(new[] { "Team" }, person.Groups.Select(g => g.Name));
            Assert.Equal(new[] { "Team" }, Run<GetGroupsCommandResult>(new GetGroupsCommand()).Groups.Select(g => g.Name));
            var patterns = Run<GetFacePatternsCommandResult>(new GetFacePatternsCommand(new List<Guid> { anna.Id })).FacePatternsMap[anna.Id];
            Assert.Equal(new byte[] { 3, 4 }, patterns.Array.Select(p => p.BinaryIndex.Bytes[0]));
            Assert.Equal(1, patterns.PortraitIndex);
            Assert.Equal(new byte[] { 4, 1 }, Run<GetPortraitsCommandResult>(new GetPortraitsCommand(new List<Guid> { anna.Id })).Portraits[anna.Id].Data);

            Run<PersonsCommandResult>(new RemovePersonsCommand(new List<Guid> { anna.Id }));
            Assert.Empty(Run<GetPersonsCommandResult>(new GetPersonsCommand()).Persons);
            Assert.Null(storage.Identify(new byte[] { 4 }, 0.9, out _));
            Assert.True(((PersonsCommandResult)_commands.HandleCommandAsync(new UpdatePersonCommand(anna, null), null).Result).IsCommandFail);
        }

        [Fact]
        public void TheReportNamesTheFacesAsTheFaceDatabaseDoes()
        {
            var boris = new FaceRecord { LastName = "Petrov", FirstName = "Boris", Groups = { _staff } };
            Run<FaceCommandResult>(new AddGroupsCommand(new List<FaceGroup> { _staff }));
            Run<PersonsCommandResult>(new AddPersonCommand(boris, Patterns(9)));
            var seen = new FaceDetectedNotifyEvent(new DateTime(2024, 5, 2, 10, 0, 0, DateTimeKind.Utc), boris.Id, true, "", "", "", "",
                new Rect(0, 0, 0.2, 0.3), new byte[] { 9 });
            var archive = Recorder<IArchiveEventsReader>.Create((name, args) => name == "FindSpecialEvents"
                ? new FindSpecialEventsResult(null, new[] { Recorder<IArchiveEvent>.Create((n, a) => n == "get_RawEvent" ? seen : null).Object })
                : null);
            var settings = new FaceRecognitionScheduledReportSettings(true, new List<FaceGroup> { _staff })
            {
                Period = new ReportPeriod(new DateTime(2024, 5, 3, 0, 0, 0, DateTimeKind.Utc), TimeSpan.FromDays(1)),
                ScheduledReportType = ScheduledReportType.Csv,
            };

            var report = (CsvReportResult)new face031::ScheduledReportGenerator(archive.Object, _tracker, Guid.NewGuid()).GenerateReportAsync(settings, CancellationToken.None).Result;

            Assert.EndsWith(";Staff;Petrov Boris ", report.Csv.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)[1]);
        }

        private class SameFirstByte : IIndexSerializer
        {
            public double Compare(byte[] first, byte[] second) => first[0] == second[0] ? 1 : 0;
        }
    }
}
