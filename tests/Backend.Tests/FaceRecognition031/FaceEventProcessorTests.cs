using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FaceRecognition.Common;
using FaceRecognition.Events;
using FaceRecognition.Settings;
using FaceChannelSettings = FaceRecognition.Settings.ChannelSettings;
using Xunit;

namespace Backend.Tests.FaceRecognition031
{
    /// <summary>
    /// The face event rules: identification at the channel's threshold, one event a visit, alarms
    /// for intercepting groups.
    /// </summary>
    public class FaceEventProcessorTests
    {
        private static readonly FaceGroup Staff = new FaceGroup(Guid.NewGuid(), "Staff", 0);
        private static readonly FaceGroup Wanted = new FaceGroup(Guid.NewGuid(), "Wanted", 0, intercept: true);

        private class Database : IFaceStorage, IIndexSerializer
        {
            public readonly Dictionary<byte, (FaceRecord Person, double Likeness)> People = new Dictionary<byte, (FaceRecord, double)>();

            public FaceRecord Identify(byte[] faceIndex, double threshold, out double likeness)
            {
                likeness = People.TryGetValue(faceIndex[0], out var match) ? match.Likeness : 0;
                return likeness >= threshold ? match.Person : null;
            }

            /// <summary>Indexes with the same first byte are the same face.</summary>
            public double Compare(byte[] first, byte[] second) => first[0] == second[0] ? 1 : 0;
        }

        [Fact]
        public void KnownAndUnknownFacesRaiseOneEventAVisitAndWantedPersonsRaiseAlarms()
        {
            var anna = new FaceRecord { LastName = "Ivanova", FirstName = "Anna", Groups = { Staff, Wanted } };
            var boris = new FaceRecord { LastName = "Petrov", FirstName = "Boris", Groups = { Staff } };
            var database = new Database();
            database.People[1] = (anna, 0.95);
            database.People[2] = (boris, 0.5);
            var settings = new FaceSettings { ChannelSettings = new FaceChannelSettings { Threshold = 0.9 } };
            var raised = new List<(FaceDetectedNotifyEvent Event, bool Alarm)>();
            var start = new DateTime(2024, 5, 1, 9, 0, 0, DateTimeKind.Utc);

            var processor = new FaceEventProcessor(database, database, null, settings);
            processor.EventFired += (e, alarm) => raised.Add(((FaceDetectedNotifyEvent)e, alarm));
            foreach (var (seconds, index) in new[] { (0, 1), (1, 1), (2, 2), (3, 3), (4, 3), (11, 1), (12, 3) })
            {
                processor.AddFace(new FoundFace(start.AddSeconds(seconds), new Rect(0.1, 0.2, 0.3, 0.4), new[] { (byte)index }));
            }
            processor.Dispose();

            Assert.Equal(new[] { 0, 2, 3, 11 }, raised.Select(r => (int)(r.Event.EventTime - start).TotalSeconds));
            var first = raised[0];
            Assert.True(first.Alarm);
            Assert.True(first.Event.IsIdentified);
            Assert.Equal(anna.Id, first.Event.FaceId);
            Assert.Equal("Staff, Wanted", first.Event.Groups);
            Assert.Equal("Ivanova Anna", first.Event.Comment);
            Assert.Equal(0.3, first.Event.FaceWidth, 6);
            // Boris is below the threshold: an unknown face, as is the face of index 3 (seen again at 4 s).
            Assert.All(raised.Skip(1).Take(2), r => Assert.False(r.Event.IsIdentified || r.Alarm));
            Assert.Equal(Guid.Empty, raised[1].Event.FaceId);
        }
    }
}
