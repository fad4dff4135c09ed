using System;
using System.Linq;
using Configurator.TabCameras;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Xunit;

namespace Backend.Tests.Configurator005tree
{
    /// <summary>A camera the tree adds gets, for each registered event type, the actions the type asks for by default.</summary>
    public class NewCameraDefaultActionsTests : IDisposable
    {
        private readonly Guid _alarmingEvent = Guid.NewGuid();
        private readonly Guid _recordingEvent = Guid.NewGuid();

        public NewCameraDefaultActionsTests()
        {
            var events = CameraServiceFactory.GetInstance().EventDescriptions;
            events[_alarmingEvent] = new EventDescription { GUID = _alarmingEvent };
            events[_alarmingEvent].ActionsByDefault.Add(new EventGeneratesAlarmByDefault());
            events[_recordingEvent] = new EventDescription { GUID = _recordingEvent };
            events[_recordingEvent].ActionsByDefault.Add(new EventEnableRecordingByDefault());
        }

        public void Dispose()
        {
            CameraServiceFactory.GetInstance().EventDescriptions.Remove(_alarmingEvent);
            CameraServiceFactory.GetInstance().EventDescriptions.Remove(_recordingEvent);
        }

        [Fact]
        public void Each_event_of_a_new_camera_gets_its_default_action_on_that_camera()
        {
            var camera = new SecChannel { Id = Guid.NewGuid() };

            new LocalObjectsNamesGenerator(new ChannelsConfig()).FillDefaultActionsForSecChannel(camera);

            ScenarioAction alarm = camera.EventHandlers[_alarmingEvent].Single();
            Assert.IsType<GenerateAlarmAction>(alarm.Action);
            Assert.Equal(camera.Id, alarm.OwnerChannelId);
            Assert.Equal(new[] { camera.Id }, alarm.ChannelIdList);
            Assert.IsType<EnableRecAction>(camera.EventHandlers[_recordingEvent].Single().Action);
        }
    }
}
