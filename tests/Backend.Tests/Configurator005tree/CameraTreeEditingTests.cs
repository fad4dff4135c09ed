using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Configurator;
using Configurator.TabCameras;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Xunit;

namespace Backend.Tests.Configurator005tree
{
    /// <summary>
    /// The camera tree's editing of the channels' tree as its copy, cut and paste (and export and import) run it: the
    /// buffer is <see cref="ChannelsConfig.ExtractChannelsConfig"/>, the paste <see cref="ChannelsConfig.AddChannelsConfig"/>;
    /// and the names the tree gives to a new camera or site.
    /// </summary>
    public class CameraTreeEditingTests
    {
        private static ChannelsConfig ConfigWithSite(out SecObject site, out SecChannel camera)
        {
            var config = new ChannelsConfig();
            site = new SecObject { Name = "Site" };
            config.AddSecObject(config.RootSecObject, site);
            camera = new SecChannel { Id = Guid.NewGuid(), Name = "Gate" };
            var alarm = new ScenarioAction { OwnerChannelId = camera.Id };
            alarm.ChannelIdList.Add(camera.Id);
            camera.EventHandlers[Guid.NewGuid()] = new List<ScenarioAction> { alarm };
            config.AddChannel(site, camera);
            return config;
        }

        [Fact]
        public void A_site_copied_and_pasted_beside_itself_is_a_second_site_with_new_ids()
        {
            ChannelsConfig config = ConfigWithSite(out SecObject site, out SecChannel camera);

            ChannelsConfig buffer = ChannelsConfig.ExtractChannelsConfig(new[] { site }, null);
            config.AddChannelsConfig(config.RootSecObject, buffer);

            Assert.Equal(2, config.RootSecObject.childObjects.Count);
            Assert.Equal(2, config.SecChannels.Count);
            SecObject pasted = config.RootSecObject.childObjects[1];
            SecChannel pastedCamera = pasted.channels.Single();
            Assert.NotEqual(site.Id, pasted.Id);
            Assert.NotEqual(camera.Id, pastedCamera.Id);
            Assert.Equal("Gate", pastedCamera.Name);
            Assert.Same(pastedCamera, config.GetChannel(pastedCamera.Id));
            ScenarioAction pastedAlarm = pastedCamera.EventHandlers.Values.Single().Single();
            Assert.Equal(pastedCamera.Id, pastedAlarm.OwnerChannelId);
            Assert.Equal(new[] { pastedCamera.Id }, pastedAlarm.ChannelIdList);
            // The source is untouched.
            Assert.Equal(camera.Id, site.channels.Single().Id);
            Assert.Equal(camera.Id, camera.EventHandlers.Values.Single().Single().OwnerChannelId);
        }

        [Fact]
        public void A_camera_cut_and_pasted_into_another_site_keeps_its_id()
        {
            ChannelsConfig config = ConfigWithSite(out SecObject site, out SecChannel camera);
            var other = new SecObject { Name = "Other" };
            config.AddSecObject(config.RootSecObject, other);

            ChannelsConfig buffer = ChannelsConfig.ExtractChannelsConfig(null, new[] { camera });
            config.RemoveSecChannel(camera.Id);
            config.AddChannelsConfig(other, buffer);

            Assert.Empty(site.channels);
            Assert.Equal(camera.Id, other.channels.Single().Id);
            Assert.Equal(camera.Id, config.SecChannels.Single().Id);
        }

        [Fact]
        public void A_new_camera_and_a_new_site_get_the_first_free_number_above_the_count()
        {
            ChannelsConfig config = ConfigWithSite(out SecObject site, out SecChannel camera);
            var names = new LocalObjectsNamesGenerator(config);
            string second = names.GetDefaultNewName();
            camera.Name = second;

            // One camera, named as the second would be: the next one is the third.
            string third = names.GetDefaultNewName();
            Assert.NotEqual(second, third);
            Assert.EndsWith("3", third);
            Assert.EndsWith("2", names.GetDefaultNewObject());
        }

        [Fact]
        public void Moving_up_the_first_or_down_the_last_changes_nothing()
        {
            var site = new SecObject();
            SecChannel first = new SecChannel { Id = Guid.NewGuid() }, second = new SecChannel { Id = Guid.NewGuid() };
            site.channels.AddRange(new[] { first, second });

            Assert.False(site.MoveChannelUp(0));
            Assert.False(site.MoveChannelDown(1));
            Assert.True(site.MoveChannelDown(0));
            Assert.Equal(new[] { second, first }, site.channels);
        }

        [Fact]
        public void An_exported_tree_reads_back_and_a_file_of_another_type_is_refused()
        {
            ChannelsConfig config = ConfigWithSite(out SecObject site, out SecChannel camera);
            ScenarioAction alarm = camera.EventHandlers.Values.Single().Single();
            alarm.Action = new SendEmailAction { AdressTo = "guard@example.com" };
            alarm.Conditions.Add(new ScenarioCondition { Value = 5 });
            var task = new ScheduledEveryWeekTask("Night", string.Empty);
            task.AddDay(DayOfWeek.Monday);
            camera.SheduledTasksList.Add(task);
            camera.ExternalNetworkPorts[554] = new ExternalNetworkPortInfo(554, true);
            camera.AnalystsSettings[Guid.NewGuid()] = new byte[] { 1, 2 };
            camera.DeviceTimeZone = TimeZoneInfo.Utc;
            Func<object, object> exportAndImport = value =>
            {
                using (var stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, value);
                    stream.Position = 0;
                    return new BinaryFormatter { Binder = new ChannelsConfigBinder() }.Deserialize(stream);
                }
            };

            var read = (ChannelsConfig)exportAndImport(config);

            SecChannel readCamera = read.RootSecObject.childObjects.Single().channels.Single();
            Assert.Equal("Gate", readCamera.Name);
            Assert.Equal("guard@example.com", ((SendEmailAction)readCamera.EventHandlers.Values.Single().Single().Action).AdressTo);
            Assert.Equal(5, readCamera.EventHandlers.Values.Single().Single().Conditions.Single().Value);
            Assert.Equal(DayOfWeek.Monday, ((ScheduledEveryWeekTask)readCamera.SheduledTasksList.Single()).GetDaysList().Single());
            Assert.Equal(554, readCamera.ExternalNetworkPorts[554].PortValue);
            Assert.Equal(new byte[] { 1, 2 }, readCamera.AnalystsSettings.Values.Single());
            Assert.Throws<SerializationException>(() => exportAndImport(new Version(1, 2)));
        }
    }
}
