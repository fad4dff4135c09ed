/*
 * Reports cameras whose automation settings differ between the current and initial configuration,
 * producing one Changed entry per such camera under the Automation category and stage.
 * GetModifications stores both configs, then GetChangedCameras walks the current cameras and looks
 * each one up by id in the initial config. For each pair it compares scheduled tasks, event
 * handler actions, attached event processors and event processor settings. Cameras absent from the
 * initial config are skipped, so this provider never reports additions or removals.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Gardalor.Util;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Configurator.MainMenu.SettingsChange
{
    internal class ScheduledTasksAndEventsModificationProvider : IModificationsProvider
    {
        /// <summary>
        /// Both fields are overwritten on each GetModifications call and read by GetChangedCameras,
        /// so they always reflect the latest pair of configs.
        /// </summary>
        private CommonConfig _initialConfig;
        private List<SecChannel> _currentCameras;

        public IEnumerable<ModificationInfo> GetModifications(CommonConfig currentConfig, CommonConfig initialConfig)
        {
            _initialConfig = initialConfig;
            _currentCameras = currentConfig.ChannelsConfig.SecChannels.ToList();

            var changedCameras = GetChangedCameras();
            // GetChangedModificationInfoList returns a lazy Select, and the AddRange below
            // enumerates it once into a list.
            var changedModifications = GetChangedModificationInfoList(changedCameras);

            var result = new List<ModificationInfo>();
            result.AddRange(changedModifications);

            return result;
        }

        private IEnumerable<SecChannel> GetChangedCameras()
        {
            var changedCameras = new List<SecChannel>();

            try
            {
                foreach (var cam in _currentCameras)
                {
                    var prevCam = _initialConfig.ChannelsConfig.GetChannel(cam.Id);

                    // A camera with no counterpart in the initial config is new and produces no
                    // entry here.
                    if (prevCam == null)
                        continue;

                    // Each handler value is a list of actions, and the loops below compare
                    // handlers and actions by position, so reordering them counts as a change.
                    var actionsCurrent = cam.EventHandlers.Select(a => a.Value).ToList();
                    var actionsPrevious = prevCam.EventHandlers.Select(a => a.Value).ToList();

                    // Tasks are compared pairwise by index only when the counts match, and the
                    // loop stops at the first difference. Example: two tasks on each side with the
                    // second task differing gives scheduledTasksSame false after j = 1.
                    var scheduledTasksSame = cam.SheduledTasksList.Count == prevCam.SheduledTasksList.Count;
                    for (var j = 0; j < cam.SheduledTasksList.Count && scheduledTasksSame; j++)
                    {
                        var curTask = cam.SheduledTasksList.ElementAt(j);
                        var prevTask = prevCam.SheduledTasksList.ElementAt(j);

                        // An exception while comparing one task pair is treated as a difference,
                        // so the camera is reported as changed.
                        try
                        {
                            scheduledTasksSame = EqualityHelper.AreObjectsEqualViaReflection
                            (
                                curTask, prevTask,
                                nameof(curTask.Id),
                                nameof(curTask.DescrForLog)
                            ) && curTask.DescrForLog == prevTask.DescrForLog;
                        }
                        catch
                        {
                            scheduledTasksSame = false;
                        }
                    }

                    // Actions follow the same pattern: equal handler counts, then equal action
                    // counts per handler, then each action pair through AreObjectsTheSame.
                    var actionsSame = actionsCurrent.Count == actionsPrevious.Count;
                    for (var i = 0; i < actionsCurrent.Count && actionsSame; i++)
                    {
                        actionsSame = actionsCurrent[i].Count == actionsPrevious[i].Count;
                        for (var j = 0; j < actionsCurrent[i].Count && actionsSame; j++)
                        {
                            actionsSame = EqualityHelper.AreObjectsTheSame(actionsCurrent[i][j], actionsPrevious[i][j]);
                        }
                    }

                    var attachedEventProcessorsSame = EqualityHelper.AreObjectsEqualViaReflection
                    (
                        cam.AttachedEventProcessors,
                        prevCam.AttachedEventProcessors
                    );

                    var eventProcessorsSettingsSame = EqualityHelper.AreObjectsEqualViaReflection
                    (
                        cam.EventProcessorsSettings,
                        prevCam.EventProcessorsSettings
                    );

                    // A camera is reported if any one of the four comparisons found a difference.
                    if (!scheduledTasksSame || !actionsSame || !attachedEventProcessorsSame || !eventProcessorsSettingsSame)
                    {
                        changedCameras.Add(cam);
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception outside the per-task try ends the scan early, and cameras already
                // found changed are still returned.
                exception.LogMsg("Error while try get changed automation configurtion");
            }

            return changedCameras;
        }

        private IEnumerable<ModificationInfo> GetChangedModificationInfoList(IEnumerable<SecChannel> modifiedCameras)
        {
            return modifiedCameras.Select(GetModificationInfo);
        }

        private static ModificationInfo GetModificationInfo(SecChannel channel)
        {
            return new ModificationInfo(SettingsCategory.Automation, ConfigStages.Automation, ModificationType.Changed, channel.Id, channel.Name);
        }
    }
}
