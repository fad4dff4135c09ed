using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Configurator;
using Configurator.TabAutomation.TabScenario;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Localization.Strings.Configurator;
using ScenarioControl = Localization.Strings.Configurator.ScenarioControl;
using Xunit;

namespace Backend.Tests.Configurator005auto
{
    /// <summary>The rules the scenario editor checks before it offers an analyst's or the motion detector's conditions.</summary>
    public class ScenarioRulesTests
    {
        private static readonly Guid MotionDetectorId = Guid.Parse("62389AA2-1481-4278-BB15-AC4996BF4418");

        private static CommonConfig ConfigWith(out SecChannel channel)
        {
            var config = new CommonConfig();
            channel = new SecChannel { Id = Guid.NewGuid(), Name = "Gate" };
            config.ChannelsConfig.SecChannels.Add(channel);
            return config;
        }

        [Fact]
        public void AnAnalystPassesOnlyWhenAttachedWithZonesOfItsClientPart()
        {
            PluginManager.Instance.RegisterAnalystClient(typeof(ZonesAnalystClient));
            var analystId = typeof(ZonesAnalystClient).GUID;
            var config = ConfigWith(out var channel);
            string condition, action;

            // Not attached: the editor asks to enable it.
            Assert.False(new ScenarioActionValidator(config, channel).IsSettingsForSecChannelCorrect(analystId, out condition, out action));
            Assert.Equal(ScenarioControl.AnalystIsNotEnabledForSecCannel, condition);
            Assert.Equal(ScenarioControl.NeedToEnableAnalyst, action);

            // Attached, but its settings name no zone: it is not configured.
            channel.AttachedAnalysts = new List<Guid> { analystId };
            channel.AnalystsSettings[analystId] = SettingsSerializer.Serialize(new ZoneNames());
            Assert.False(new ScenarioActionValidator(config, channel).IsSettingsForSecChannelCorrect(analystId, out condition, out action));
            Assert.Equal(ScenarioControl.AnalystIsNotConfiguratedForSecCannel, condition);
            Assert.Equal(ScenarioControl.NeedToConfigurateAnalyst, action);

            // Its client part reads the zones from the channel's settings.
            channel.AnalystsSettings[analystId] = SettingsSerializer.Serialize(new ZoneNames { Names = { "Entry", "Exit" } });
            Assert.True(new ScenarioActionValidator(config, channel).IsSettingsForSecChannelCorrect(analystId, out condition, out action));
            Assert.Equal(new[] { "Entry", "Exit" }, config.GetVideoAnalystZones(channel.Id, analystId).Select(z => z.Name));
        }

        [Fact]
        public void TheMotionDetectorIsCheckedOnTheChannelAndOnTheSite()
        {
            var config = ConfigWith(out var channel);
            var site = config.ChannelsConfig.RootSecObject;
            site.channels.Add(channel);
            string condition, action;

            Assert.False(new ScenarioActionValidator(config, channel).IsSettingsForSecChannelCorrect(MotionDetectorId, out condition, out action));
            Assert.Equal(ScenarioControl.MotionDetectorIsNotEnabledForSecCannel, condition);
            Assert.False(new ScenarioActionValidator(config, channel).IsSettingsForSecObjectCorrect(site.Id, MotionDetectorId, out condition, out action));
            Assert.Equal(ScenarioControl.MotionDetectorIsNotEnabledForSecObject, condition);

            channel.IsMotionDetectorEnabled = true;
            Assert.True(new ScenarioActionValidator(config, channel).IsSettingsForSecChannelCorrect(MotionDetectorId, out condition, out action));
            Assert.True(new ScenarioActionValidator(config, channel).IsSettingsForSecObjectCorrect(site.Id, MotionDetectorId, out condition, out action));
        }

        [Fact]
        public void AnEventsFieldsAreNumberedAfterTheRecordsOwnColumns()
        {
            PluginManager.Instance.RegisterExternalEvent(typeof(GateEvent));
            var fields = PluginManager.Instance.EventDescriptions[typeof(GateEvent).GUID].FieldsDescription;

            // 0-3: the archive record's columns, not offered; the event's fields follow by their order, without gaps.
            Assert.Equal(Enumerable.Range(0, 8), fields.Keys.OrderBy(k => k));
            Assert.All(Enumerable.Range(0, 4), i => Assert.Null(fields[i].GUIName));
            Assert.Null(fields[5].GUIName);

            var kind = fields[4];
            Assert.Equal("Kind", kind.GUIName);
            Assert.Equal(ArchiveDbDataType.Int, kind.Type);
            Assert.Equal(typeof(GateEventKind), kind.EnumDescription);
            Assert.True(kind.OnlyExactEqualityComparer);
            Assert.Equal(0, kind.DefaultValue);

            var plate = fields[6];
            Assert.Equal(ArchiveDbDataType.String, plate.Type);
            Assert.False(plate.OnlyExactEqualityComparer);
            Assert.Null(plate.DefaultValue);

            var zone = fields[7];
            Assert.Equal(ArchiveDbDataType.VideoAnalystZone, zone.Type);
            Assert.Equal(typeof(ZonesAnalystClient).GUID, zone.GuidDescriptionForVideoAnalystGuid);
        }

        [Fact]
        public void TheChannelsStoredScenariosAreListedWithTheirActions()
        {
            PluginManager.Instance.RegisterExternalEvent(typeof(GateEvent));
            var config = ConfigWith(out var channel);
            channel.EventHandlers[typeof(GateEvent).GUID] = new List<Gardalor.Scenario.ScenarioAction>
            {
                new Gardalor.Scenario.ScenarioAction { Action = new Gardalor.Action_.EnableRecAction() },
                new Gardalor.Scenario.ScenarioAction { Action = new Gardalor.Action_.PauseAction() }
            };

            var list = new ScenarioListVm(new ChannelGeneralSettings(channel), null, config, null, true, null);

            var gate = Assert.Single(list.Scenarios);
            Assert.Same(gate, list.SelectedScenario);
            Assert.Equal("Gate", gate.Name);
            Assert.Equal(new[] { nameof(Gardalor.Action_.EnableRecAction), nameof(Gardalor.Action_.PauseAction) }, gate.ScenarioActions.Select(a => a.Name));
            Assert.True(gate.ScenarioActions[0].IsFirstItem);
            Assert.True(gate.ScenarioActions[1].IsLastItem);
        }

        [Serializable]
        public class ZoneNames
        {
            public List<string> Names { get; } = new List<string>();
        }

        [Guid("6F0C63C4-2F0B-4B77-9E5D-6A0C3F1D2E11")]
        public class ZonesAnalystClient : IVideoAnalystClient
        {
            public PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings, object decodingService)
            {
                return settings;
            }

            public bool NeedFrameDecodingService()
            {
                return false;
            }

            public List<VideoAnalystZone> GetZones(object channelSpecificSettings)
            {
                return ((ZoneNames)channelSpecificSettings).Names.Select(n => new VideoAnalystZone(Guid.NewGuid(), n)).ToList();
            }
        }

        public enum GateEventKind
        {
            Opened,
            Closed
        }

        [Serializable]
        [Guid("0B8E1E55-3C1A-4F0E-A5C2-7D9B1E4C2A10")]
        [EventNameGUI("Gate")]
        public class GateEvent : RawEvent
        {
            [EventFieldNameGUI("Kind")]
            [EventEnumDescriptionForIntField(typeof(GateEventKind))]
            [EventFieldSaveableOrScenariesUsable(0, false)]
            public int Kind;

            [EventFieldNameGUI("Plate")]
            [EventFieldSaveableOrScenariesUsable(2, false)]
            public string Plate;

            [EventFieldNameGUI("Zone")]
            [EventGuidDescriptionForVideoAnalystZones("6F0C63C4-2F0B-4B77-9E5D-6A0C3F1D2E11")]
            [EventFieldSaveableOrScenariesUsable(3, false)]
            public Guid Zone;
        }
    }
}
