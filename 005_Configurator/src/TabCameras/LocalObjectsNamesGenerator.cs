using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using ChannelsConfigEditorStrings = Localization.Strings.Configurator.ChannelsConfigEditor;

namespace Configurator.TabCameras
{
    /// <summary>
    /// The defaults of what the camera tree adds to a channels configuration: the first free numbered name of a new
    /// channel or site, and the scenario actions that the registered event types ask for by default.
    /// </summary>
    internal class LocalObjectsNamesGenerator
    {
        private readonly ChannelsConfig _channelsConfig;

        public LocalObjectsNamesGenerator(ChannelsConfig channelsConfig)
        {
            _channelsConfig = channelsConfig;
        }

        /// <summary>A new channel's name: the channel name format with the smallest number above the count that no channel has.</summary>
        public string GetDefaultNewName()
        {
            return GetFreeName(ChannelsConfigEditorStrings.ChannelName, _channelsConfig.SecChannelsCount, _channelsConfig.SecChannels.Select(c => c.Name));
        }

        /// <summary>A new site's name, numbered as a channel's.</summary>
        public string GetDefaultNewObject()
        {
            return GetFreeName(ChannelsConfigEditorStrings.SecurityObjectName, _channelsConfig.SecObjectsCount, _channelsConfig.SecObjects.Select(o => o.Name));
        }

        private static string GetFreeName(string format, int count, IEnumerable<string> names)
        {
            var taken = new HashSet<string>(names.Where(n => n != null));
            if (!format.Contains("{0}"))
                format += " {0}";
            int number = count + 1;
            while (taken.Contains(string.Format(format, number)))
                number++;
            return string.Format(format, number);
        }

        /// <summary>Adds to the channel, for each registered event type, the actions it takes by default (recording on or off, an alarm).</summary>
        public void FillDefaultActionsForSecChannel(SecChannel channel)
        {
            foreach (EventDescription description in CameraServiceFactory.GetInstance().EventDescriptions.Values)
            {
                foreach (EventActionByDefault byDefault in description.ActionsByDefault)
                {
                    IAction action = null;
                    if (byDefault is EventEnableRecordingByDefault)
                        action = new EnableRecAction(RecordInitiatorTypes.ScenarioAction);
                    else if (byDefault is EventDisableRecordingByDefault)
                        action = new DisableRecAction(RecordInitiatorTypes.ScenarioAction);
                    else if (byDefault is EventGeneratesAlarmByDefault)
                        action = new GenerateAlarmAction();
                    if (action == null)
                        continue;
                    if (!channel.EventHandlers.TryGetValue(description.GUID, out List<ScenarioAction> actions))
                        channel.EventHandlers[description.GUID] = actions = new List<ScenarioAction>();
                    var scenarioAction = new ScenarioAction { Action = action, OwnerChannelId = channel.Id };
                    scenarioAction.ChannelIdList.Add(channel.Id);
                    actions.Add(scenarioAction);
                }
            }
        }
    }
}
