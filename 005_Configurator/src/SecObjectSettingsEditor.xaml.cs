/*
 * Edits the settings of a whole group of channels at once. ReInitialize folds every channel under
 * CurSecObject into a ChannelGroupSettings summary, shows that summary on the controls and fills a
 * template channel, _chDef, that the controls bind to. Each Apply button then copies its part of
 * the template onto every channel. A value all channels share is shown as is; a disagreement
 * becomes a mixed state, shown as an indeterminate checkbox, cleared radios, an empty text box or
 * a default number, and most apply steps skip such fields so each channel keeps its own value.
 * CurSecObject must be set before ReInitialize, and ReInitialize must run before any Apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using RtfStreamTypes = Gardalor.IpDevices.ChannelStreamTypes;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Schedule;
using Gardalor.Scenario;
using Gardalor.Util;
using Configurator.TabCameras.TabArchive;
using GUISDK.Controls;

namespace Configurator
{
    public partial class SecObjectSettingsEditor
    {
        /// <summary>
        /// The security object whose channels are edited. ReInitialize and every apply walk its
        /// GetAllChannels result, so it must be set before either runs.
        /// </summary>
        private SecObject _curSecObject;
        /// <summary>
        /// Template channel that the controls bind to. It holds the group's merged values after
        /// ReInitialize and is the source for every apply action. Its Id is Guid.Empty, and
        /// scenario actions that point at it are re-pointed to each destination channel's Id when
        /// applied.
        /// </summary>
        private SecChannel _chDef;
        /// <summary>
        /// Set when the merge meets a scheduled channel that has its own week intervals.
        /// ConfigureRecordByScheduleBtn_Click combines it with an empty template schedule to tell
        /// that the channels' schedules differed, and then asks before editing.
        /// </summary>
        private bool _hasNotEmptyWeekIntervals;
        /// <summary>
        /// Tasks that every channel had at load, or after the last schedule apply. The modify mode
        /// removes from each channel any of these that the template no longer contains.
        /// </summary>
        private List<ScheduledTask> _sharedTasks;
        /// <summary>
        /// Deep copy of the template's event handlers, taken at load and after each scenario apply.
        /// The modify mode uses it as the baseline for removals, as _sharedTasks is used for tasks.
        /// </summary>
        private Dictionary<Guid, List<ScenarioAction>> _sharedScenarios;
        /// <summary>
        /// Raised after the connection, archive, analysis and time zone applies, whether or not the
        /// user confirmed them, so the owner can refresh what it shows.
        /// </summary>
        public EventHandler RefreshDelegate;

        public SecObject CurSecObject
        {
            get { return _curSecObject; }
            // A null value is stored, but the name box keeps showing the previous text.
            set { _curSecObject = value; if (_curSecObject != null) { tbName.Text = _curSecObject.Name; } }
        }


        public void SetSecObjectName(string name)
        {
            tbName.Text = name;
        }

        #region Channel group settings

        /// <summary>
        /// Result of merging all channels: for each setting, either the value every channel shares
        /// or a marker that they differ. Nullable fields use null for "no channel seen yet". Number
        /// fields use -1 for "not seen". On a difference, AnalyseFps and ArchiveRecordSpeedLimit
        /// take -1, while the deepness and thinning values take fixed defaults.
        /// </summary>
        private class ChannelGroupSettings
        {
            public VideoStreamFormats? MainStreamFormat;
            public VideoStreamFormats? AltStreamFormat;
            public TimeZoneInfo DeviceTimeZone;
            public bool DeviceTimeZoneMixed;
            public GroupFlag GroupSoundOn;
            public GroupFlag GroupAllowDxva;
            public GroupFlag GroupSoundTransmitOn;
            public GroupFlag GroupIsIoOn;
            public GroupFlag GroupConnectViaServerOn;
            public GroupFlag GroupIsNarrowBandwidth;
            public GroupFlag GroupDisableChannel;
            public bool GroupAltStreamAvailable;
            public GroupFlag GroupArchiveEnabled;
            public GroupSelect4 GroupArchiveMode;
            /// <summary>
            /// Schedule shared by the scheduled channels, kept with its serialized bytes so later
            /// channels can be compared byte by byte. SharedWeekIntervalCheck turns false at the
            /// first mismatch, so no later channel can bring a shared schedule back.
            /// </summary>
            public WeekIntervals SharedWeekIntervals;
            public byte[] SharedWeekIntervalBytes;
            public bool SharedWeekIntervalCheck = true;
            public GroupFlag GroupSoundRecordEnabled;
            public GroupFlag GroupMotionDetectorEnabled;
            public GroupFlag GroupOptimizedIFrameOnly;
            public GroupSelect2 GroupMotionDetectorMode;

            public GroupSelect2 GroupAnalyseMode;
            public GroupFlag GroupUseCameraDetector;
            public GroupFlag GroupFaceDetection;
            public GroupFlag GroupInteractiveSearch;
            public GroupFlag GroupIndexatorEnabled;
            public int? AnalyseFps;
            public GroupSelect2 GroupFaceDetectionQuality;
            public double ArchiveMinDeepnessInDays = -1;
            public double ArchiveMaxDeepnessInDays = -1;
            public GroupFlag ArchiveRecordSpeedLimitEnabled;
            public int? ArchiveRecordSpeedLimit;
            public GroupFlag GroupArchiveThinningLayer1Enabled;
            public GroupFlag GroupArchiveThinningLayer2Enabled;

            /// <summary>
            /// Number of channels whose task list contains each task, counting each channel at most
            /// once. A count equal to the channel count means every channel has the task.
            /// </summary>
            public readonly Dictionary<ScheduledTask, int> TaskCounters = new Dictionary<ScheduledTask, int>();

            /// <summary>
            /// For each event id, how many channels' handler lists contain each action, counted the
            /// same way as TaskCounters.
            /// </summary>
            public readonly Dictionary<Guid, Dictionary<ScenarioAction, int>> EventScenariosCounters =
                new Dictionary<Guid, Dictionary<ScenarioAction, int>>();

            /// <summary>
            /// Scratch lists of the items already counted for the current channel (tasks) or the
            /// current event (actions). They stop a duplicate inside one list from raising a
            /// counter twice.
            /// </summary>
            public readonly List<ScheduledTask> IncrementOnceTasks = new List<ScheduledTask>();
            public readonly List<ScenarioAction> IncrementOnceSActions = new List<ScenarioAction>();
            /// <summary>
            /// Merged thinning layers. They start disabled, with -1 in every number as the "no
            /// channel seen yet" marker.
            /// </summary>
            public readonly ArchiveThinningSettings ArchiveThinningSettings = new ArchiveThinningSettings
            {
                Layer1 = new ArchiveThinningLayerSettings(false, -1, -1, -1),
                Layer2 = new ArchiveThinningLayerSettings(false, -1, -1, -1)
            };
        }

        /// <summary>
        /// State of a boolean across channels. NotSet means no channel has been seen yet; Enabled
        /// or Disabled means all channels agree; Mediate means at least two channels differ.
        /// </summary>
        private enum GroupFlag
        {
            NotSet,
            Enabled,
            Disabled,
            Mediate
        }

        /// <summary>
        /// Same states for a two-way choice. Option1 and Option2 map to the first and second mode
        /// used by each setting.
        /// </summary>
        private enum GroupSelect2
        {
            NotSet,
            Option1,
            Option2,
            Mediate
        }

        /// <summary>
        /// Same states for the four archive recording modes: Option1 to Option4 are AlwaysOn, MdOn,
        /// Manual and Schedule.
        /// </summary>
        private enum GroupSelect4
        {
            NotSet,
            Option1,
            Option2,
            Option3,
            Option4,
            Mediate
        }

        #endregion

        /// <summary>
        /// Formats offered by both stream combo boxes. ReInitialize refills it from the stream
        /// references of the template's device type.
        /// </summary>
        public ObservableCollection<VideoStreamFormats> StreamFormatsList
        {
            get { return _streamFormatsList; }
            set { _streamFormatsList = value; }
        }


        ObservableCollection<VideoStreamFormats> _streamFormatsList = new ObservableCollection<VideoStreamFormats>();
        /// <summary>
        /// Serves both as the time zone combo box source and as the list that
        /// ApplyGeoInfoSettingsToChannel indexes by SelectedIndex, so the combo box items must keep
        /// this order.
        /// </summary>
        readonly ReadOnlyCollection<TimeZoneInfo> _allTimeZones = TimeZoneInfo.GetSystemTimeZones();

        public SecObjectSettingsEditor()
        {
            InitializeComponent();
            // Both combo boxes share one collection, so refilling it in ReInitialize updates both
            // lists.
            cbMainStreamFormats.ItemsSource = StreamFormatsList;
            cbAlternativeStreamFormats.ItemsSource = StreamFormatsList;
            cbTimeZones.ItemsSource = _allTimeZones;

            // Sections are hidden, not removed. The apply methods still read these controls
            // whatever their visibility.
            if (ConfiguratorMain.DisabledFeaturesInfo.ArchiveThinningDisabled)
                ArchiveThinningPanel.Visibility = Visibility.Collapsed;

            // The scenario control gets all server action types once here. Its channel, handlers
            // and config are set again on each ReInitialize.
            scScenarios.Initialize(PluginManager.Instance.ServerActionTypes.Values);

            // A non-full version hides the archive recording and analysis sections and the I/O and
            // connect-via-server checkboxes.
            if (!ConfiguratorMain.IsFullVersion)
            {
                expArchRecordSettings.Visibility = Visibility.Collapsed;
                expIntellectSettings.Visibility = Visibility.Collapsed;
                chbIsIOOn.Visibility = Visibility.Collapsed;
                chbIsConnectViaServerOn.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebuilds the template from the current channels and loads it into every control. Each
        /// call creates a new template, so edits not yet applied are dropped. CurSecObject must be
        /// set first.
        /// </summary>
        public void ReInitialize(CommonConfig cmnCfg, ConfiguratorServerInfo configuratorServerInfo)
        {
            // Removing the handlers before adding them keeps exactly one subscription per control
            // across repeated calls. Without the removal, each call would add another handler, and
            // it would run once more per change.
            var dp = DependencyPropertyDescriptor.FromName("Current", typeof(DayAndHourSetter), typeof(DayAndHourSetter));
            dp.RemoveValueChanged(ArchiveMaxDeepnessTimeControl, OnArchiveMaxDeepnessTimeValueChanged);
            dp.RemoveValueChanged(ArchiveMinDeepnessTimeControl, OnArchiveMinDeepnessTimeValueChanged);
            dp.AddValueChanged(ArchiveMaxDeepnessTimeControl, OnArchiveMaxDeepnessTimeValueChanged);
            dp.AddValueChanged(ArchiveMinDeepnessTimeControl, OnArchiveMinDeepnessTimeValueChanged);

            // A format left at NotSelected is never copied by ApplyConSettingsToChannel. The
            // stream formats stay unset until the merge or the user selects one.
            _chDef = new SecChannel
            {
                Id = Guid.Empty,
                DevTypeId = new Guid("B499B4C5-4109-475d-8F08-341A5A5E70BD"),
                MainStreamSettings = { StreamFormat = VideoStreamFormats.NotSelected },
                AlternativeStreamSettings = { StreamFormat = VideoStreamFormats.NotSelected }
            };

            // The offered formats come from the stream references of the template's fixed device
            // type, not from the channels' own device types.
            _streamFormatsList.Clear();
            foreach (var camInfo in CameraServiceFactory.GetInstance().RtfrReferences[_chDef.DevTypeId].Keys)
                _streamFormatsList.Add(camInfo);

            // Bindings in the view resolve against the new template from here on.
            DataContext = _chDef;

            var allChannels = _curSecObject.GetAllChannels();
            var c = GetChanneltGroupSettings(allChannels);

            // The template and both layer editors share the merged thinning objects, so edits made
            // in the layer editors land in the template.
            _chDef.ArchiveThinningSettings = c.ArchiveThinningSettings;
            ArchiveThinningLayerSettingsEditor1.DataContext = c.ArchiveThinningSettings.Layer1;
            ArchiveThinningLayerSettingsEditor2.DataContext = c.ArchiveThinningSettings.Layer2;
            // The two deepness controls bound each other: the maximum control's Min is the minimum
            // value, and the minimum control's Max is the maximum value. Example: merged values of
            // 30 and 7 days give a maximum control with Current 30 and Min 7, and a minimum
            // control with Current 7 and Max 30.
            ArchiveMaxDeepnessTimeControl.Current = c.ArchiveMaxDeepnessInDays;
            ArchiveMaxDeepnessTimeControl.Min = c.ArchiveMinDeepnessInDays;
            ArchiveMinDeepnessTimeControl.Current = c.ArchiveMinDeepnessInDays;
            ArchiveMinDeepnessTimeControl.Max = c.ArchiveMaxDeepnessInDays;
            // The master thinning checkbox follows layer 1 and can show indeterminate for mixed
            // channels. Each layer's own checkbox shows a mixed state as unchecked.
            CheckBoxArchiveThinningEnabled.IsChecked = GroupFlagToNullableBool(c.GroupArchiveThinningLayer1Enabled);
            ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.IsChecked = GroupFlagToNullableBool(c.GroupArchiveThinningLayer1Enabled) ?? false;
            ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked = GroupFlagToNullableBool(c.GroupArchiveThinningLayer2Enabled) ?? false;

            #region Commond channel settings

            chbIsSoundOn.IsChecked = GroupFlagToNullableBool(c.GroupSoundOn);
            ChbIsAllowDxva.IsChecked = GroupFlagToNullableBool(c.GroupAllowDxva);
            chbIsTransmitSoundOn.IsChecked = GroupFlagToNullableBool(c.GroupSoundTransmitOn);
            chbIsIOOn.IsChecked = GroupFlagToNullableBool(c.GroupIsIoOn);
            chbIsConnectViaServerOn.IsChecked = GroupFlagToNullableBool(c.GroupConnectViaServerOn);
            chbIsNarrow.IsChecked = GroupFlagToNullableBool(c.GroupIsNarrowBandwidth);
            chbChannelDisabled.IsChecked = GroupFlagToNullableBool(c.GroupDisableChannel);
            chbArcEnabled.IsChecked = GroupFlagToNullableBool(c.GroupArchiveEnabled);
            chbSoundRecEnabled.IsChecked = GroupFlagToNullableBool(c.GroupSoundRecordEnabled);
            ArchiveRecordSpeedLimitEnabledCheckBox.IsChecked = GroupFlagToNullableBool(c.ArchiveRecordSpeedLimitEnabled);
            chbMDenabled.IsChecked = GroupFlagToNullableBool(c.GroupMotionDetectorEnabled);
            DetectOptimizedIFrameOnly.IsChecked = GroupFlagToNullableBool(c.GroupOptimizedIFrameOnly);
            chbCamMDenabled.IsChecked = GroupFlagToNullableBool(c.GroupUseCameraDetector);

            // The mode options map to the radios in the same order as in GetChanneltGroupSettings.
            // Mediate and NotSet fall to the else branch, which clears the radios it names.
            if (c.GroupArchiveMode == GroupSelect4.Option1)
            {
                rbArcRecTypeAlways.IsChecked = true;
            }
            else if (c.GroupArchiveMode == GroupSelect4.Option2)
            {
                rbArcRecTypeMD.IsChecked = true;
            }
            else if (c.GroupArchiveMode == GroupSelect4.Option3)
            {
                rbArcRecTypeManual.IsChecked = true;
            }
            else if (c.GroupArchiveMode == GroupSelect4.Option4)
            {
                rbRecordByScheduleRB.IsChecked = true;
            }
            else
            {
                rbArcRecTypeAlways.IsChecked = false;
                rbArcRecTypeMD.IsChecked = false;
                rbArcRecTypeManual.IsChecked = false;
            }

            // Here -1 marks differing limits and null means no channels; both show an empty box.
            // ApplyArcSettingsToChannel cannot parse an empty box, so it leaves each channel's
            // limit unchanged.
            if (c.ArchiveRecordSpeedLimit != null && c.ArchiveRecordSpeedLimit != -1)
                ArchiveSpeedLimitTextBox.Text = c.ArchiveRecordSpeedLimit.ToString();
            else
                ArchiveSpeedLimitTextBox.Text = String.Empty;

            #endregion

            #region Intellect analyse settings

            // Option1 is the basic (Normal) detector configuration and Option2 the expert
            // (Advance) one. A mixed state leaves both radios unchecked.
            if (c.GroupMotionDetectorMode == GroupSelect2.Option1)
            {
                rbMdBasicConfigMode.IsChecked = true;
            }
            else if (c.GroupMotionDetectorMode == GroupSelect2.Option2)
            {
                rbMdExpertConfigMode.IsChecked = true;
            }
            else
            {
                rbMdBasicConfigMode.IsChecked = false;
                rbMdExpertConfigMode.IsChecked = false;
            }

            // Option1 is optimized analysis and Option2 a fixed analysis rate, as derived from the
            // channels' IsUseOprimizedAnalyzeTemp flag.
            if (c.GroupAnalyseMode == GroupSelect2.Option1)
            {
                DetectOptimizedRB.IsChecked = true;
            }
            else if (c.GroupAnalyseMode == GroupSelect2.Option2)
            {
                DetectFpsRB.IsChecked = true;
            }
            else
            {
                DetectOptimizedRB.IsChecked = false;
                DetectFpsRB.IsChecked = false;
            }

            // Uses the same empty-box convention as the speed limit. In fixed-rate mode,
            // ApplyAnalyseSettingsToChannel returns before touching a channel's analysis flags
            // while this box is empty.
            if (c.AnalyseFps != null && c.AnalyseFps != -1)
                ftbAnalyzeTemp.Text = c.AnalyseFps.ToString();
            else
                ftbAnalyzeTemp.Text = String.Empty;

            #endregion

            #region Stream settings

            // Formats are selected by index, which requires the list to hold the enum values in
            // order starting at 1; for example, value 3 selects index 2. A null or NotSelected (0)
            // format selects nothing. The selection handler then writes the format into the
            // template.
            if (c.MainStreamFormat != null && c.MainStreamFormat != 0)
            {
                cbMainStreamFormats.SelectedIndex = (int)c.MainStreamFormat.Value - 1;
            }

            // The alternative stream controls appear if any one channel uses an alternative
            // stream, and the template is then flagged to use one.
            if (c.GroupAltStreamAvailable)
            {
                _chDef.UseAlternativeStream = true;

                if (c.AltStreamFormat != null && c.AltStreamFormat != 0)
                {
                    cbAlternativeStreamFormats.SelectedIndex = (int)c.AltStreamFormat.Value - 1;
                }

                wpAlternativeStream.Visibility = Visibility.Visible;
            }
            else
            {
                wpAlternativeStream.Visibility = Visibility.Collapsed;
            }

            #endregion

            #region Schedule settings

            // A null merged schedule leaves the template without a schedule.
            if (c.SharedWeekIntervals != null)
            {
                _chDef.ArchiveSheduleWeekIntervals = c.SharedWeekIntervals;
            }

            // _sharedTasks is rebuilt here with the tasks every channel has, and the same tasks go
            // into the template's task list for the schedule control.
            if (_sharedTasks == null)
                _sharedTasks = new List<ScheduledTask>();
            else
                _sharedTasks.Clear();

            foreach (var taskCntr in c.TaskCounters)
            {
                // Example: with three channels, a task found on two of them has count 2 and is
                // left out; only a count of 3 makes it shared.
                if (taskCntr.Value == allChannels.Count)
                {
                    _chDef.SheduledTasksList.Add(taskCntr.Key);
                    _sharedTasks.Add(taskCntr.Key);
                }
            }

            stcTasks.Channel = _chDef;
            stcTasks.CommonCfg = cmnCfg;

            #endregion

            #region Scenario settings

            // Every event that any channel handles gets an entry in the template, possibly an
            // empty one. Only actions present on every channel are added to it.
            foreach (var eventScenarios in c.EventScenariosCounters)
            {
                List<ScenarioAction> actions;
                if (!_chDef.EventHandlers.TryGetValue(eventScenarios.Key, out actions))
                {
                    actions = new List<ScenarioAction>();
                    _chDef.EventHandlers.Add(eventScenarios.Key, actions);
                }

                foreach (var acntr in eventScenarios.Value)
                {
                    if (acntr.Value == allChannels.Count)
                    {
                        var action = acntr.Key;
                        // An action aimed only at its own owner channel is re-pointed to the
                        // template Id, so it reads as "this channel". The apply methods then map
                        // it to each destination's Id. These actions come from deep copies made
                        // during the merge, so the channels' own actions stay as they were.
                        if (action.ChannelIdList.Count == 1 && action.ChannelIdList[0] == action.OwnerChannelId)
                        {
                            action.ChannelIdList[0] = _chDef.Id;
                            action.OwnerChannelId = _chDef.Id;
                        }

                        actions.Add(action);
                    }
                }
            }

            #endregion

            #region Time zone

            // A null time zone, meaning mixed or no channels, leaves the previous selection in
            // place.
            if (c.DeviceTimeZone != null)
            {
                cbTimeZones.SelectedValue = c.DeviceTimeZone;
            }

            #endregion

            // The snapshot is taken after the template's handlers are filled. scScenarios then
            // edits that same dictionary, so the snapshot is the baseline the modify mode compares
            // against.
            scScenarios.ResetSelection();
            _sharedScenarios = ObjectCloner.DeepClone(_chDef.EventHandlers);
            scScenarios.ChannelId = _chDef.Id;
            scScenarios.EventHandlers = _chDef.EventHandlers;
            scScenarios.CommonCfg = cmnCfg;
        }

        /// <summary>
        /// Merges every channel into one ChannelGroupSettings in a single pass. Each setting
        /// follows the same pattern: the first channel seeds it, and a later disagreement switches
        /// it to its mixed marker or to a default value. With no channels, the flags stay NotSet
        /// and the thinning maxima and rates get their defaults after the loop.
        /// </summary>
        private ChannelGroupSettings GetChanneltGroupSettings(IEnumerable<SecChannel> allChannels)
        {
            var result = new ChannelGroupSettings();

            // Local aliases of the result's layer objects, so writes through them change
            // result.ArchiveThinningSettings.
            var thinningSettingsLayer1 = result.ArchiveThinningSettings.Layer1;
            var thinningSettingsLayer2 = result.ArchiveThinningSettings.Layer2;

            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (var ch in allChannels)
            {
                ArchiveThinningLayerSettings ch1 = ch.ArchiveThinningSettings.Layer1;
                ArchiveThinningLayerSettings ch2 = ch.ArchiveThinningSettings.Layer2;

                #region Thinning

                // Layer 1 is seeded from the first channel. At the first channel whose enabled
                // state differs, the group flag becomes Mediate and the merged layer is switched
                // off. A null LayerEnabled maps to Mediate.
                var gf1 = NullableBoolToGroupFlag(ch1.LayerEnabled);
                if (result.GroupArchiveThinningLayer1Enabled == GroupFlag.NotSet)
                {
                    result.GroupArchiveThinningLayer1Enabled = gf1;
                    thinningSettingsLayer1.LayerEnabled = ch1.LayerEnabled;
                }
                else if (!result.GroupArchiveThinningLayer1Enabled.Equals(gf1))
                {
                    result.GroupArchiveThinningLayer1Enabled = GroupFlag.Mediate;
                    thinningSettingsLayer1.LayerEnabled = false;
                }

                // Layer 2 counts as on only when both of the channel's layers are on, so layer 2
                // set with layer 1 off is treated as off. Example: layer 1 on and layer 2 on gives
                // Enabled; layer 1 off and layer 2 on gives Disabled.
                var gf2 = NullableBoolToGroupFlag(ch1.LayerEnabled == true && ch2.LayerEnabled == true);
                if (result.GroupArchiveThinningLayer2Enabled == GroupFlag.NotSet)
                {
                    result.GroupArchiveThinningLayer2Enabled = gf2;
                    thinningSettingsLayer2.LayerEnabled = ch2.LayerEnabled;
                }
                else if (!result.GroupArchiveThinningLayer2Enabled.Equals(gf2))
                {
                    result.GroupArchiveThinningLayer2Enabled = GroupFlag.Mediate;
                    thinningSettingsLayer2.LayerEnabled = false;
                }

                // -1 means no channel seen yet. A later channel with a different value replaces
                // the merged value with a default: 365 days maximum, 7 days minimum, 5 fps for
                // layer 1. Example: maxima of 30, 30 and 60 days end as 365.
                if (thinningSettingsLayer1.MaxDeepnessInDays.Equals(-1))
                {
                    thinningSettingsLayer1.MaxDeepnessInDays = ch1.MaxDeepnessInDays;
                }
                else
                {
                    if (!thinningSettingsLayer1.MaxDeepnessInDays.Equals(ch1.MaxDeepnessInDays))
                    {
                        thinningSettingsLayer1.MaxDeepnessInDays = 365;
                    }
                }

                if (thinningSettingsLayer1.MinDeepnessInDays.Equals(-1))
                {
                    thinningSettingsLayer1.MinDeepnessInDays = ch1.MinDeepnessInDays;
                }
                else
                {
                    if (!thinningSettingsLayer1.MinDeepnessInDays.Equals(ch1.MinDeepnessInDays))
                    {
                        thinningSettingsLayer1.MinDeepnessInDays = 7;
                    }
                }

                if (thinningSettingsLayer1.RequiredFps.Equals(-1))
                {
                    thinningSettingsLayer1.RequiredFps = ch1.RequiredFps;
                }
                else
                {
                    if (!thinningSettingsLayer1.RequiredFps.Equals(ch1.RequiredFps))
                    {
                        thinningSettingsLayer1.RequiredFps = 5;
                    }
                }

                if (thinningSettingsLayer2.MaxDeepnessInDays.Equals(-1))
                {
                    thinningSettingsLayer2.MaxDeepnessInDays = ch2.MaxDeepnessInDays;
                }
                else
                {
                    if (!thinningSettingsLayer2.MaxDeepnessInDays.Equals(ch2.MaxDeepnessInDays))
                    {
                        thinningSettingsLayer2.MaxDeepnessInDays = 365;
                    }
                }

                if (thinningSettingsLayer2.MinDeepnessInDays.Equals(-1))
                {
                    thinningSettingsLayer2.MinDeepnessInDays = ch2.MinDeepnessInDays;
                }
                else
                {
                    if (!thinningSettingsLayer2.MinDeepnessInDays.Equals(ch2.MinDeepnessInDays))
                    {
                        thinningSettingsLayer2.MinDeepnessInDays = 7;
                    }
                }

                #region Thinning layer presets
                if (thinningSettingsLayer1.RequiredFps.Equals(-1))
                {
                    thinningSettingsLayer1.RequiredFps = ch1.RequiredFps;
                }
                else
                {
                    if (!thinningSettingsLayer1.RequiredFps.Equals(ch1.RequiredFps))
                    {
                        thinningSettingsLayer1.RequiredFps = 5;
                    }
                }

                // Layer 2's rate falls back to 0.1 fps when channels disagree.
                if (thinningSettingsLayer2.RequiredFps.Equals(-1))
                {
                    thinningSettingsLayer2.RequiredFps = ch2.RequiredFps;
                }
                else
                {
                    if (!thinningSettingsLayer2.RequiredFps.Equals(ch2.RequiredFps))
                    {
                        thinningSettingsLayer2.RequiredFps = 0.1;
                    }
                }
                #endregion

                #endregion

                #region Channel archive, multicast, IO, soundrec and analyse settings

                // Whole-archive deepness uses the same sentinel. Differing channels yield 365 days
                // maximum and 7 days minimum, which ReInitialize shows and
                // ApplyArcSettingsToChannel writes to every channel unless the user edits them.
                if (result.ArchiveMaxDeepnessInDays.Equals(-1))
                {
                    result.ArchiveMaxDeepnessInDays = ch.ArchiveMaxDeepnessInDays;
                }
                else
                {
                    if (!result.ArchiveMaxDeepnessInDays.Equals(ch.ArchiveMaxDeepnessInDays))
                    {
                        result.ArchiveMaxDeepnessInDays = 365;
                    }
                }

                if (result.ArchiveMinDeepnessInDays.Equals(-1))
                {
                    result.ArchiveMinDeepnessInDays = ch.ArchiveMinDeepnessInDays;
                }
                else
                {
                    if (!result.ArchiveMinDeepnessInDays.Equals(ch.ArchiveMinDeepnessInDays))
                    {
                        result.ArchiveMinDeepnessInDays = 7;
                    }
                }

                // Null means unseen. A differing format becomes NotSelected, which ReInitialize
                // shows as no selection and ApplyConSettingsToChannel never copies.
                if (result.MainStreamFormat == null)
                {
                    result.MainStreamFormat = ch.MainStreamSettings.StreamFormat;
                }
                else if (result.MainStreamFormat != ch.MainStreamSettings.StreamFormat)
                {
                    result.MainStreamFormat = VideoStreamFormats.NotSelected;
                }

                if (result.AltStreamFormat == null)
                {
                    result.AltStreamFormat = ch.AlternativeStreamSettings.StreamFormat;
                }
                else if (result.AltStreamFormat != ch.AlternativeStreamSettings.StreamFormat)
                {
                    result.AltStreamFormat = VideoStreamFormats.NotSelected;
                }

                // For a boolean, the first channel seeds Enabled or Disabled, and a later opposite
                // value sets Mediate. Once Mediate, neither condition can match, so the flag stays
                // Mediate. The boolean settings below repeat this pattern.
                if (result.GroupAllowDxva == GroupFlag.NotSet)
                {
                    result.GroupAllowDxva = (ch.IsUseDXVA == true) ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if (((ch.IsUseDXVA == true) && (result.GroupAllowDxva == GroupFlag.Disabled)) ||
                        ((ch.IsUseDXVA == false) && (result.GroupAllowDxva == GroupFlag.Enabled)))
                    {
                        result.GroupAllowDxva = GroupFlag.Mediate;
                    }
                }

                if (result.GroupSoundOn == GroupFlag.NotSet)
                {
                    result.GroupSoundOn = ch.IsSoundOn ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsSoundOn && (result.GroupSoundOn == GroupFlag.Disabled)) ||
                        (!ch.IsSoundOn && (result.GroupSoundOn == GroupFlag.Enabled)))
                    {
                        result.GroupSoundOn = GroupFlag.Mediate;
                    }
                }

                if (result.GroupSoundTransmitOn == GroupFlag.NotSet)
                {
                    result.GroupSoundTransmitOn = ch.IsTransmitSoundOn ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsTransmitSoundOn && (result.GroupSoundTransmitOn == GroupFlag.Disabled)) ||
                        (!ch.IsTransmitSoundOn && (result.GroupSoundTransmitOn == GroupFlag.Enabled)))
                    {
                        result.GroupSoundTransmitOn = GroupFlag.Mediate;
                    }
                }

                if (result.GroupIsIoOn == GroupFlag.NotSet)
                {
                    result.GroupIsIoOn = ch.IsIOProcessingOn ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsIOProcessingOn && (result.GroupIsIoOn == GroupFlag.Disabled)) ||
                        (!ch.IsIOProcessingOn && (result.GroupIsIoOn == GroupFlag.Enabled)))
                    {
                        result.GroupIsIoOn = GroupFlag.Mediate;
                    }
                }

                if (result.GroupConnectViaServerOn == GroupFlag.NotSet)
                {
                    result.GroupConnectViaServerOn = ch.IsProxyEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsProxyEnabled && (result.GroupConnectViaServerOn == GroupFlag.Disabled)) ||
                        (!ch.IsProxyEnabled && (result.GroupConnectViaServerOn == GroupFlag.Enabled)))
                    {
                        result.GroupConnectViaServerOn = GroupFlag.Mediate;
                    }
                }

                if (result.GroupIsNarrowBandwidth == GroupFlag.NotSet)
                {
                    result.GroupIsNarrowBandwidth = ch.IsNarrow ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsNarrow && (result.GroupIsNarrowBandwidth == GroupFlag.Disabled)) ||
                        (!ch.IsNarrow && (result.GroupIsNarrowBandwidth == GroupFlag.Enabled)))
                    {
                        result.GroupIsNarrowBandwidth = GroupFlag.Mediate;
                    }
                }

                if (result.GroupDisableChannel == GroupFlag.NotSet)
                {
                    result.GroupDisableChannel = ch.IsDisabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsDisabled && (result.GroupDisableChannel == GroupFlag.Disabled)) ||
                        (!ch.IsDisabled && (result.GroupDisableChannel == GroupFlag.Enabled)))
                    {
                        result.GroupDisableChannel = GroupFlag.Mediate;
                    }
                }

                // A single channel using an alternative stream is enough to set this.
                if (ch.UseAlternativeStream)
                {
                    result.GroupAltStreamAvailable = true;
                }

                if (result.GroupArchiveEnabled == GroupFlag.NotSet)
                {
                    result.GroupArchiveEnabled = ch.ArchiveEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.ArchiveEnabled && (result.GroupArchiveEnabled == GroupFlag.Disabled)) ||
                        (!ch.ArchiveEnabled && (result.GroupArchiveEnabled == GroupFlag.Enabled)))
                    {
                        result.GroupArchiveEnabled = GroupFlag.Mediate;
                    }
                }

                // A mode outside the four cases leaves NotSet, so the next channel seeds the group
                // mode instead.
                if (result.GroupArchiveMode == GroupSelect4.NotSet)
                {
                    switch (ch.ArchiveMode)
                    {
                        case ChannelArchiveModes.AlwaysOn:
                            result.GroupArchiveMode = GroupSelect4.Option1;
                            break;
                        case ChannelArchiveModes.MdOn:
                            result.GroupArchiveMode = GroupSelect4.Option2;
                            break;
                        case ChannelArchiveModes.Manual:
                            result.GroupArchiveMode = GroupSelect4.Option3;
                            break;
                        case ChannelArchiveModes.Schedule:
                            result.GroupArchiveMode = GroupSelect4.Option4;
                            break;
                    }
                }
                else
                {
                    // Once Mediate, any of the four modes differs from its option, so the state
                    // stays Mediate.
                    if ((ch.ArchiveMode == ChannelArchiveModes.AlwaysOn && result.GroupArchiveMode != GroupSelect4.Option1) ||
                        (ch.ArchiveMode == ChannelArchiveModes.MdOn && result.GroupArchiveMode != GroupSelect4.Option2) ||
                        (ch.ArchiveMode == ChannelArchiveModes.Manual && result.GroupArchiveMode != GroupSelect4.Option3) ||
                        (ch.ArchiveMode == ChannelArchiveModes.Schedule && result.GroupArchiveMode != GroupSelect4.Option4))
                    {
                        result.GroupArchiveMode = GroupSelect4.Mediate;
                    }
                }

                // Schedules are compared only while the group mode is still Schedule and no
                // mismatch has been found. The comparison uses serialized bytes rather than object
                // identity.
                if ((result.GroupArchiveMode == GroupSelect4.Option4) && result.SharedWeekIntervalCheck)
                {
                    // The first scheduled channel with intervals becomes the shared schedule. A
                    // null schedule leaves the bytes null, so the next scheduled channel is tried
                    // as the seed.
                    if (result.SharedWeekIntervalBytes == null)
                    {
                        if (ch.ArchiveSheduleWeekIntervals != null)
                        {
                            _hasNotEmptyWeekIntervals = true;
                            result.SharedWeekIntervals = ch.ArchiveSheduleWeekIntervals;
                            result.SharedWeekIntervalBytes = ch.ArchiveSheduleWeekIntervals.TrySerialize();
                        }
                        else
                        {
                            result.SharedWeekIntervals = null;
                        }

                    }
                    else if (
                        (ch.ArchiveSheduleWeekIntervals == null) ||
                        !result.SharedWeekIntervalBytes.AreObjectsTheSame(
                            ch.ArchiveSheduleWeekIntervals.TrySerialize()))
                    {
                        // A channel without a schedule, or with different bytes, clears the shared
                        // schedule and turns off every further comparison.
                        result.SharedWeekIntervals = null;
                        result.SharedWeekIntervalBytes = null;
                        result.SharedWeekIntervalCheck = false;
                    }
                }

                if (result.GroupSoundRecordEnabled == GroupFlag.NotSet)
                {
                    result.GroupSoundRecordEnabled = ch.IsSoundRecOn ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsSoundRecOn && (result.GroupSoundRecordEnabled == GroupFlag.Disabled)) ||
                        (!ch.IsSoundRecOn && (result.GroupSoundRecordEnabled == GroupFlag.Enabled)))
                    {
                        result.GroupSoundRecordEnabled = GroupFlag.Mediate;
                    }
                }

                if (result.GroupMotionDetectorEnabled == GroupFlag.NotSet)
                {
                    result.GroupMotionDetectorEnabled = ch.IsMotionDetectorEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsMotionDetectorEnabled && (result.GroupMotionDetectorEnabled == GroupFlag.Disabled)) ||
                        (!ch.IsMotionDetectorEnabled && (result.GroupMotionDetectorEnabled == GroupFlag.Enabled)))
                    {
                        result.GroupMotionDetectorEnabled = GroupFlag.Mediate;
                    }
                }

                if (result.GroupOptimizedIFrameOnly == GroupFlag.NotSet)
                {
                    result.GroupOptimizedIFrameOnly = ch.UseOnlyIFrame ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.UseOnlyIFrame && (result.GroupOptimizedIFrameOnly == GroupFlag.Disabled)) ||
                        (!ch.UseOnlyIFrame && (result.GroupOptimizedIFrameOnly == GroupFlag.Enabled)))
                    {
                        result.GroupOptimizedIFrameOnly = GroupFlag.Mediate;
                    }
                }
                
                // Any mode other than Normal seeds Option2. Later, only Normal and Advance can
                // cause Mediate.
                if (result.GroupMotionDetectorMode == GroupSelect2.NotSet)
                {
                    result.GroupMotionDetectorMode = (ch.MdConfigMode == MdConfigModes.Normal) ? GroupSelect2.Option1 : GroupSelect2.Option2;
                }
                else
                {
                    if (
                        ((ch.MdConfigMode == MdConfigModes.Normal) && (result.GroupMotionDetectorMode != GroupSelect2.Option1)) ||
                        ((ch.MdConfigMode == MdConfigModes.Advance) && (result.GroupMotionDetectorMode != GroupSelect2.Option2))
                        )
                    {
                        result.GroupMotionDetectorMode = GroupSelect2.Mediate;
                    }
                }

                if (result.GroupUseCameraDetector == GroupFlag.NotSet)
                {
                    result.GroupUseCameraDetector = ch.IsCamMDEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsCamMDEnabled && (result.GroupUseCameraDetector == GroupFlag.Disabled)) ||
                        (!ch.IsCamMDEnabled && (result.GroupUseCameraDetector == GroupFlag.Enabled)))
                    {
                        result.GroupUseCameraDetector = GroupFlag.Mediate;
                    }
                }

                if (result.GroupFaceDetection == GroupFlag.NotSet)
                {
                    result.GroupFaceDetection = ch.IsFaceDetectorEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsFaceDetectorEnabled && (result.GroupFaceDetection == GroupFlag.Disabled)) ||
                        (!ch.IsFaceDetectorEnabled && (result.GroupFaceDetection == GroupFlag.Enabled)))
                    {
                        result.GroupFaceDetection = GroupFlag.Mediate;
                    }
                }

                if (result.GroupInteractiveSearch == GroupFlag.NotSet)
                {
                    result.GroupInteractiveSearch = ch.IsInteractiveSearchEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsInteractiveSearchEnabled && (result.GroupInteractiveSearch == GroupFlag.Disabled)) ||
                        (!ch.IsInteractiveSearchEnabled && (result.GroupInteractiveSearch == GroupFlag.Enabled)))
                    {
                        result.GroupInteractiveSearch = GroupFlag.Mediate;
                    }
                }

                if (result.GroupIndexatorEnabled == GroupFlag.NotSet)
                {
                    result.GroupIndexatorEnabled = ch.IsIndexatorEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.IsIndexatorEnabled && (result.GroupIndexatorEnabled == GroupFlag.Disabled)) ||
                        (!ch.IsIndexatorEnabled && (result.GroupIndexatorEnabled == GroupFlag.Enabled)))
                    {
                        result.GroupIndexatorEnabled = GroupFlag.Mediate;
                    }
                }

                // Modes other than Normal and Advanced leave NotSet, so the next channel seeds the
                // quality.
                if (result.GroupFaceDetectionQuality == GroupSelect2.NotSet)
                {
                    if (ch.FaceDetectorMode == FdModes.Normal)
                        result.GroupFaceDetectionQuality = GroupSelect2.Option1;
                    else if (ch.FaceDetectorMode == FdModes.Advanced)
                        result.GroupFaceDetectionQuality = GroupSelect2.Option2;
                }
                else
                {
                    if ((result.GroupFaceDetectionQuality == GroupSelect2.Option1 && ch.FaceDetectorMode == FdModes.Advanced) ||
                        (result.GroupFaceDetectionQuality == GroupSelect2.Option2 && ch.FaceDetectorMode == FdModes.Normal))
                    {
                        result.GroupFaceDetectionQuality = GroupSelect2.Mediate;
                    }
                }

                // A mismatch is tested against IsUseOprimizedAnalyzeTemp for Option1 and against
                // IsUseAnalyzeTemp for Option2.
                if (result.GroupAnalyseMode == GroupSelect2.NotSet)
                {
                    result.GroupAnalyseMode = (ch.IsUseOprimizedAnalyzeTemp) ? GroupSelect2.Option1 : GroupSelect2.Option2;
                }
                else
                {
                    if (
                        ((result.GroupAnalyseMode == GroupSelect2.Option1) && !ch.IsUseOprimizedAnalyzeTemp) ||
                        ((result.GroupAnalyseMode == GroupSelect2.Option2) && !ch.IsUseAnalyzeTemp)
                        )
                    {
                        result.GroupAnalyseMode = GroupSelect2.Mediate;
                    }
                }

                // Null means unseen; a difference sets -1, which ReInitialize shows as an empty
                // rate box.
                if (result.AnalyseFps == null)
                {
                    result.AnalyseFps = ch.AnalyzeTemp;
                }
                else
                {
                    if (result.AnalyseFps != ch.AnalyzeTemp)
                    {
                        result.AnalyseFps = -1;
                    }
                }

                // DeviceTimeZoneMixed keeps a mixed result mixed. Without it, the null set on a
                // mismatch would let the next channel seed a zone again. Example: zones A, B, A
                // end as null and mixed, not as A.
                if (result.DeviceTimeZone == null && !result.DeviceTimeZoneMixed)
                {
                    result.DeviceTimeZone = ch.DeviceTimeZone;
                }
                else if (result.DeviceTimeZone != null && result.DeviceTimeZone.Id != ch.DeviceTimeZone.Id)
                {
                    result.DeviceTimeZone = null;
                    result.DeviceTimeZoneMixed = true;
                }

                // The task list is deep-copied before counting, so the template later receives
                // copies rather than the channel's own tasks. The counting depends on the task
                // type's equality, which the dictionary and Contains use.
                var taskList = ObjectCloner.DeepClone(ch.SheduledTasksList);
                // Cleared once per channel, so a task listed twice on one channel raises its count
                // once, while the same task on another channel raises it again. Example: channel A
                // lists T twice and B lists it once; A adds T with 1 and skips the repeat, then B
                // raises it to 2.
                result.IncrementOnceTasks.Clear();
                foreach (var task in taskList)
                {
                    int cnt;
                    if (result.TaskCounters.TryGetValue(task, out cnt))
                    {
                        if (!result.IncrementOnceTasks.Contains(task))
                        {
                            ++result.TaskCounters[task];
                            result.IncrementOnceTasks.Add(task);
                        }
                    }
                    else
                    {
                        result.TaskCounters.Add(task, 1);
                        result.IncrementOnceTasks.Add(task);
                    }
                }

                // Handlers are deep-copied too, so ReInitialize can re-point the counted actions
                // without changing the channels.
                var eventHandlers = ObjectCloner.DeepClone(ch.EventHandlers);
                foreach (KeyValuePair<Guid, List<ScenarioAction>> eventAActions in eventHandlers)
                {
                    Dictionary<ScenarioAction, int> cntrActions;
                    if (!result.EventScenariosCounters.TryGetValue(eventAActions.Key, out cntrActions))
                    {
                        cntrActions = new Dictionary<ScenarioAction, int>();
                        result.EventScenariosCounters.Add(eventAActions.Key, cntrActions);
                    }

                    // Cleared per event rather than per channel. Since each event has its own
                    // counters, every channel still raises an action's count at most once.
                    result.IncrementOnceSActions.Clear();
                    foreach (ScenarioAction a in eventAActions.Value)
                    {
                        int cnt;
                        if (cntrActions.TryGetValue(a, out cnt))
                        {
                            if (!result.IncrementOnceSActions.Contains(a))
                            {
                                ++cntrActions[a];
                                result.IncrementOnceSActions.Add(a);
                            }
                        }
                        else
                        {
                            cntrActions.Add(a, 1);
                            result.IncrementOnceSActions.Add(a);
                        }
                    }
                }

                // Same null and -1 convention as AnalyseFps.
                if (result.ArchiveRecordSpeedLimit == null)
                {
                    result.ArchiveRecordSpeedLimit = ch.ArcRecTemp;
                }
                else
                {
                    if (result.ArchiveRecordSpeedLimit != ch.ArcRecTemp)
                    {
                        result.ArchiveRecordSpeedLimit = -1;
                    }
                }

                if (result.ArchiveRecordSpeedLimitEnabled == GroupFlag.NotSet)
                {
                    result.ArchiveRecordSpeedLimitEnabled = ch.ArcRecTempEnabled ? GroupFlag.Enabled : GroupFlag.Disabled;
                }
                else
                {
                    if ((ch.ArcRecTempEnabled && (result.ArchiveRecordSpeedLimitEnabled == GroupFlag.Disabled)) ||
                        (!ch.ArcRecTempEnabled && (result.ArchiveRecordSpeedLimitEnabled == GroupFlag.Enabled)))
                    {
                        result.ArchiveRecordSpeedLimitEnabled = GroupFlag.Mediate;
                    }
                }

                #endregion
            }

            // With no channels, or channels that store -1, the layer maxima and rates would still
            // be -1. They take the same defaults used for disagreement.
            if (thinningSettingsLayer1.MaxDeepnessInDays.Equals(-1))
            {
                thinningSettingsLayer1.MaxDeepnessInDays = 365;
            }

            if (thinningSettingsLayer1.RequiredFps.Equals(-1))
            {
                thinningSettingsLayer1.RequiredFps = 5;
            }

            if (thinningSettingsLayer2.MaxDeepnessInDays.Equals(-1))
            {
                thinningSettingsLayer2.MaxDeepnessInDays = 365;
            }

            if (thinningSettingsLayer2.RequiredFps.Equals(-1))
            {
                thinningSettingsLayer2.RequiredFps = 0.1;
            }

            return result;
        }

        /// <summary>
        /// Ignored when the selection is cleared. Otherwise the chosen format goes into the
        /// template, which ApplyConSettingsToChannel copies.
        /// </summary>
        private void cbMainStreamFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((e.AddedItems == null) || (e.AddedItems.Count <= 0))
                return;

            _chDef.MainStreamSettings.StreamFormat = (VideoStreamFormats)e.AddedItems[0];
        }

        /// <summary>
        /// Switches the template to fixed-rate analysis. DetectOptimizedRB_OnChecked sets the
        /// opposite pair.
        /// </summary>
        private void DetectFpsRB_Checked(object sender, RoutedEventArgs e)
        {
            _chDef.IsUseOprimizedAnalyzeTemp = false;
            _chDef.IsUseAnalyzeTemp = true;
        }

        /// <summary>
        /// Copies connection settings from the template to one channel. Stream formats are copied
        /// only where the destination's device type knows them. Each flag is copied only when its
        /// checkbox is not indeterminate, and sound, I/O and sound output also need device support.
        /// </summary>
        void ApplyConSettingsToChannel(SecChannel src, SecChannel dst)
        {
            var srcStreamSettings = src.MainStreamSettings;
            var dstStreamSettings = dst.MainStreamSettings;

            // A format is copied only when the template and the destination both have one selected
            // and the destination's device type offers it. A NotSelected template, as after a
            // mixed merge, leaves the channel's format as is.
            if (srcStreamSettings.StreamFormat != VideoStreamFormats.NotSelected &&
                dstStreamSettings.StreamFormat != VideoStreamFormats.NotSelected &&
                CameraServiceFactory.GetInstance().RtfrReferences[dst.DevTypeId].ContainsKey(srcStreamSettings.StreamFormat))
            {
                dstStreamSettings.StreamFormat = srcStreamSettings.StreamFormat;
            }

            // The alternative format is handled only for channels that already use the alternative
            // stream.
            if (dst.UseAlternativeStream)
            {
                srcStreamSettings = src.AlternativeStreamSettings;
                dstStreamSettings = dst.AlternativeStreamSettings;

                if (srcStreamSettings.StreamFormat != VideoStreamFormats.NotSelected &&
                    dstStreamSettings.StreamFormat != VideoStreamFormats.NotSelected &&
                    CameraServiceFactory.GetInstance().RtfrReferences[dst.DevTypeId].ContainsKey(srcStreamSettings.StreamFormat))
                {
                    dstStreamSettings.StreamFormat = srcStreamSettings.StreamFormat;
                }
            }

            bool dstCapsIsSoundSupported = false;
            bool dstCapsIsIoSupported = false;
            bool dstCapsIsOutputSoundSupported = false;

            // Capabilities are gathered over all stream references of the destination's device
            // type. Any reference with main or alternative video sets the sound flag, any with IO
            // sets the I/O flag, and any with OutputSound sets the sound-output flag.
            if (CameraServiceFactory.GetInstance().RtfrReferences.ContainsKey(dst.DevTypeId))
            {
                foreach (var si in CameraServiceFactory.GetInstance().RtfrReferences[dst.DevTypeId].Values)
                {
                    if ((si.Capabilities.SupportedStreamTypes & (RtfStreamTypes.MainVideo | RtfStreamTypes.AlternativeVideo)) != 0)
                        dstCapsIsSoundSupported = true;

                    if ((si.Capabilities.SupportedStreamTypes & RtfStreamTypes.IO) != 0)
                        dstCapsIsIoSupported = true;

                    if ((si.Capabilities.SupportedStreamTypes & RtfStreamTypes.OutputSound) != 0)
                        dstCapsIsOutputSoundSupported = true;
                }
            }

            // Sound output also requires the device type to name a supported output sound codec.
            dstCapsIsOutputSoundSupported = dstCapsIsOutputSoundSupported && (CameraServiceFactory.GetInstance().DevTypes[dst.DevTypeId].SupportedOutputSoundCodec != null);

            // An indeterminate checkbox, left by differing channels, writes nothing, so each
            // channel keeps its own value.
            if (chbIsIOOn.IsChecked != null && dstCapsIsIoSupported)
                dst.IsIOProcessingOn = chbIsIOOn.IsChecked.Value;

            if (chbIsSoundOn.IsChecked != null && dstCapsIsSoundSupported)
                dst.IsSoundOn = chbIsSoundOn.IsChecked.Value;

            if (ChbIsAllowDxva.IsChecked != null)
                dst.IsUseDXVA = ChbIsAllowDxva.IsChecked.Value;

            if (chbIsTransmitSoundOn.IsChecked != null && dstCapsIsOutputSoundSupported)
                dst.IsTransmitSoundOn = chbIsTransmitSoundOn.IsChecked.Value;

            if (chbIsConnectViaServerOn.IsChecked != null)
                dst.IsProxyEnabled = chbIsConnectViaServerOn.IsChecked.Value;

            if (chbChannelDisabled.IsChecked != null)
                dst.IsDisabled = chbChannelDisabled.IsChecked.Value;

            if (chbIsNarrow.IsChecked != null)
                dst.IsNarrow = chbIsNarrow.IsChecked.Value;
        }

        /// <summary>
        /// Copies archive settings. The recording mode comes from the radios, the schedule from the
        /// template, and the deepness from the two deepness controls. Thinning layers are copied
        /// according to their checkboxes.
        /// </summary>
        void ApplyArcSettingsToChannel(SecChannel src, SecChannel dst)
        {
            if (chbArcEnabled.IsChecked != null)
                dst.ArchiveEnabled = chbArcEnabled.IsChecked.Value;

            // If no mode radio is checked, the channel's mode is left unchanged.
            if (rbArcRecTypeAlways.IsChecked == true)
            {
                dst.ArchiveMode = ChannelArchiveModes.AlwaysOn;
            }
            else if (rbArcRecTypeMD.IsChecked == true)
            {
                dst.ArchiveMode = ChannelArchiveModes.MdOn;
            }
            else if (rbArcRecTypeManual.IsChecked == true)
            {
                dst.ArchiveMode = ChannelArchiveModes.Manual;
            }
            else if (rbRecordByScheduleRB.IsChecked == true)
            {
                dst.ArchiveMode = ChannelArchiveModes.Schedule;

                // The schedule is deep-copied for each channel, so channels do not share one
                // intervals object. A null template schedule leaves the channel's own schedule in
                // place.
                if (_chDef.ArchiveSheduleWeekIntervals != null)
                    dst.ArchiveSheduleWeekIntervals = ObjectCloner.DeepClone(_chDef.ArchiveSheduleWeekIntervals);
            }

            if (chbSoundRecEnabled.IsChecked != null)
                dst.IsSoundRecOn = chbSoundRecEnabled.IsChecked.Value;

            if (ArchiveRecordSpeedLimitEnabledCheckBox.IsChecked != null)
                dst.ArcRecTempEnabled = ArchiveRecordSpeedLimitEnabledCheckBox.IsChecked.Value;

            // Empty or non-numeric text leaves the limit unchanged; this is how a mixed limit
            // survives an apply.
            int speedLimit;
            if (Int32.TryParse(ArchiveSpeedLimitTextBox.Text, out speedLimit))
                dst.ArcRecTemp = speedLimit;

            // These are written to every channel without a mixed check. They start from the merged
            // values, which are 365 and 7 days when channels differed.
            dst.ArchiveMaxDeepnessInDays = ArchiveMaxDeepnessTimeControl.Current;
            dst.ArchiveMinDeepnessInDays = ArchiveMinDeepnessTimeControl.Current;

            // Layer 1 is copied when the master thinning checkbox is not indeterminate, and layer
            // 2 when its own checkbox is not. Each copy is a new object, so channels do not share
            // the editors' instances.
            if (CheckBoxArchiveThinningEnabled.IsChecked != null)
            {
                var ats1 = ArchiveThinningLayerSettingsEditor1.DataContext as ArchiveThinningLayerSettings;
                if (ats1 != null)
                    dst.ArchiveThinningSettings.Layer1 = new ArchiveThinningLayerSettings(ats1.LayerEnabled, ats1.MaxDeepnessInDays, ats1.MinDeepnessInDays, ats1.RequiredFps);
            }

            if (ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked != null)
            {
                var ats2 = ArchiveThinningLayerSettingsEditor2.DataContext as ArchiveThinningLayerSettings;
                if (ats2 != null)
                    dst.ArchiveThinningSettings.Layer2 = new ArchiveThinningLayerSettings(ats2.LayerEnabled, ats2.MaxDeepnessInDays, ats2.MinDeepnessInDays, ats2.RequiredFps);
            }
        }

        /// <summary>
        /// Copies analysis settings: detector use from the checkboxes, camera motion detection only
        /// where the device type supports it, and the analysis mode from the radios.
        /// </summary>
        void ApplyAnalyseSettingsToChannel(SecChannel src, SecChannel dst)
        {
            if (chbMDenabled.IsChecked != null)
                dst.IsMotionDetectorEnabled = chbMDenabled.IsChecked.GetValueOrDefault();


            if (chbCamMDenabled.IsChecked != null)
            {
                bool mdEnabled = false;

                // Camera motion detection is applied only if some stream reference of the
                // destination's device type supports motion detection. Turning it on also clears
                // UseAnalysts.
                if (CameraServiceFactory.GetInstance().RtfrReferences.ContainsKey(dst.DevTypeId))
                {
                    foreach (var si in CameraServiceFactory.GetInstance().RtfrReferences[dst.DevTypeId].Values)
                    {
                        if ((si.Capabilities.SupportedStreamTypes & (RtfStreamTypes.MotionDetection)) != 0)
                        {
                            mdEnabled = true;

                            break;
                        }
                    }
                }

                if (mdEnabled)
                {
                    dst.IsCamMDEnabled = chbCamMDenabled.IsChecked.Value;

                    if (chbCamMDenabled.IsChecked == true)
                        dst.UseAnalysts = false;
                }
            }

            // The basic detector configuration forces the optimized-analysis radio on. The check
            // that follows therefore applies optimized mode to this channel and to every later
            // one.
            if (rbMdBasicConfigMode.IsChecked == true)
            {
                dst.MdConfigMode = MdConfigModes.Normal;
                DetectOptimizedRB.IsChecked = true;
            }
            else if (rbMdExpertConfigMode.IsChecked == true)
            {
                dst.MdConfigMode = MdConfigModes.Advance;
            }

            if (DetectOptimizedRB.IsChecked == true)
            {
                dst.IsUseOprimizedAnalyzeTemp = true;
                dst.IsUseAnalyzeTemp = false;
                dst.UseOnlyIFrame = DetectOptimizedIFrameOnly.IsChecked == true;
            }
            else if (DetectFpsRB.IsChecked == true)
            {
                // In fixed-rate mode, an empty rate box (from differing channels) stops here and
                // leaves this channel's analysis flags and rate unchanged. Otherwise the rate is
                // taken from the template, not parsed from the box.
                if (String.IsNullOrEmpty(ftbAnalyzeTemp.Text))
                    return;

                dst.IsUseOprimizedAnalyzeTemp = false;
                dst.IsUseAnalyzeTemp = true;
                dst.AnalyzeTemp = src.AnalyzeTemp;
            }
        }

        /// <summary>
        /// Modify mode: first removes from the channel each shared task that the template no longer
        /// has, then adds a clone of each template task the channel lacks. Other tasks on the
        /// channel are kept. Example: a shared T1 removed in the template and a new T2 added there
        /// make every channel lose T1 and gain T2.
        /// </summary>
        void ApplyScheduleTasksToChannelModify(SecChannel src, SecChannel dst)
        {
            if ((_sharedTasks != null) && (_sharedTasks.Count > 0))
            {
                foreach (var task in _sharedTasks)
                {
                    if (!src.SheduledTasksList.Contains(task))
                    {
                        // Both the hash and Equals must match for a task to be removed.
                        dst.SheduledTasksList.RemoveAll(
                            obj =>
                                (obj.GetHashCode() == task.GetHashCode()) && (obj.Equals(task))
                        );
                    }
                }
            }

            foreach (var task in src.SheduledTasksList)
            {
                if (!dst.SheduledTasksList.Contains(task))
                {
                    dst.SheduledTasksList.Add(task.Clone());
                }
            }
        }

        /// <summary>
        /// Make-equal mode: each channel's task list is replaced by its own deep copy of the
        /// template's list.
        /// </summary>
        void ApplyScheduleTasksToChannelMakeEqual(SecChannel src, SecChannel dst)
        {
            dst.SheduledTasksList = ObjectCloner.DeepClone(src.SheduledTasksList);
        }

        /// <summary>
        /// Modify mode for scenarios, mirroring the task version. Shared actions missing from the
        /// template are removed per event, then template actions are added as clones owned by the
        /// destination. An action aimed only at the template Id is re-pointed to the destination,
        /// so "this channel" keeps meaning each channel.
        /// </summary>
        void ApplyScenariosToChannelModify(SecChannel src, SecChannel dst)
        {
            if ((_sharedScenarios != null) && (_sharedScenarios.Count > 0))
            {
                foreach (var eventActionsSrc in _sharedScenarios)
                {
                    foreach (ScenarioAction sa in eventActionsSrc.Value)
                    {
                        if (!src.EventHandlers[eventActionsSrc.Key].Contains(sa))
                        {
                            dst.EventHandlers[eventActionsSrc.Key].RemoveAll(
                                obj =>
                                    (obj.GetHashCode() == sa.GetHashCode()) && (obj.Equals(sa))
                            );
                        }
                    }
                }
            }

            foreach (var eventActions in src.EventHandlers)
            {
                foreach (ScenarioAction action in eventActions.Value)
                {
                    List<ScenarioAction> actions;
                    // Each channel gets its own JSON clone, so editing one channel's action does
                    // not reach another's.
                    ScenarioAction actionClone = action.CloneJson();

                    if (action.ChannelIdList.Count == 1 && action.ChannelIdList[0] == _chDef.Id)
                        actionClone.ChannelIdList[0] = dst.Id;

                    actionClone.OwnerChannelId = dst.Id;

                    if (!dst.EventHandlers.TryGetValue(eventActions.Key, out actions))
                    {
                        actions = new List<ScenarioAction> { actionClone };
                        dst.EventHandlers.Add(eventActions.Key, actions);
                    }
                    else if (!actions.Contains(action))
                    {
                        actions.Add(actionClone);
                    }
                }
            }
        }

        /// <summary>
        /// Make-equal mode: replaces the channel's handlers with a deep copy of the template's,
        /// then rewrites the owner and any single template-aimed target to the channel's Id.
        /// </summary>
        void ApplyScenariosToChannelMakeEqual(SecChannel src, SecChannel dst)
        {
            dst.EventHandlers = ObjectCloner.DeepClone(src.EventHandlers);

            foreach (var eventActions in dst.EventHandlers.Values)
            {
                foreach (ScenarioAction action in eventActions)
                {
                    if (action.ChannelIdList.Count == 1 && action.ChannelIdList[0] == _chDef.Id)
                        action.ChannelIdList[0] = dst.Id;

                    action.OwnerChannelId = dst.Id;
                }
            }
        }

        /// <summary>
        /// A time zone is written only when one is selected. The index is looked up in
        /// _allTimeZones, the combo box's source.
        /// </summary>
        private void ApplyGeoInfoSettingsToChannel(SecChannel src, SecChannel dst)
        {
            if (cbTimeZones.SelectedIndex != -1)
                dst.DeviceTimeZone = _allTimeZones[cbTimeZones.SelectedIndex];
        }

        /// <summary>
        /// Applies the action to every channel under CurSecObject (its sub-objects' included), with the
        /// template always as the source.
        /// </summary>
        void ApplyActionToAllChannels(Action<SecChannel, SecChannel> action)
        {
            // ReSharper disable once LoopCanBePartlyConvertedToQuery
            foreach (var ch in CurSecObject.GetAllChannels())
            {
                action(_chDef, ch);
            }
        }

        /// <summary>
        /// The refresh runs even when the user cancels the confirmation.
        /// </summary>
        private void bApplyConSettings_Click(object sender, RoutedEventArgs e)
        {
            if (GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.SecObjectSettingsEditor.ApplyChannelConnectionSettingsConfirm))
            {
                ApplyActionToAllChannels(ApplyConSettingsToChannel);
            }

            if (RefreshDelegate != null) RefreshDelegate(this, new EventArgs());
        }

        private void bApplyArcSettings_Click(object sender, RoutedEventArgs e)
        {
            if (GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.SecObjectSettingsEditor.ApplyArchiveSettingsConfirm))
            {
                ApplyActionToAllChannels(ApplyArcSettingsToChannel);
            }

            if (RefreshDelegate != null) RefreshDelegate(this, new EventArgs());
        }

        private void bApplyAnalyseSettings_Click(object sender, RoutedEventArgs e)
        {
            if (GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.SecObjectSettingsEditor.ApplyAnalyseSettingsConfirm))
            {
                ApplyActionToAllChannels(ApplyAnalyseSettingsToChannel);
            }

            if (RefreshDelegate != null) RefreshDelegate(this, new EventArgs());
        }

        private void bApplyScheduleTasks_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other apply buttons, cancelling returns here and raises no refresh.
            if (!GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.SecObjectSettingsEditor.ApplyScheduleSettingsConfirm)) return;

            // If neither mode radio is checked, nothing is applied, but the baseline below is
            // still refreshed.
            if (rbScheduleModifyOnly.IsChecked == true)
            {
                ApplyActionToAllChannels(ApplyScheduleTasksToChannelModify);
            }
            else if (rbScheduleMakeEqual.IsChecked == true)
            {
                ApplyActionToAllChannels(ApplyScheduleTasksToChannelMakeEqual);
            }

            // After an apply, the template's current tasks become the shared baseline for the next
            // modify apply.
            _sharedTasks = ObjectCloner.DeepClone(_chDef.SheduledTasksList);
        }

        private void bApplyScenarioTasks_Click(object sender, RoutedEventArgs e)
        {
            if (!GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.SecObjectSettingsEditor.ApplyScenariosConfirm)) return;

            if (rbScenarioModifyOnly.IsChecked == true)
            {
                ApplyActionToAllChannels(ApplyScenariosToChannelModify);
            }
            else if (rbScenarioMakeEqual.IsChecked == true)
            {
                ApplyActionToAllChannels(ApplyScenariosToChannelMakeEqual);
            }

            // Refreshes the scenario baseline in the same way.
            _sharedScenarios = ObjectCloner.DeepClone(_chDef.EventHandlers);
        }

        /// <summary>
        /// Same as the main format handler, for the alternative stream.
        /// </summary>
        private void cbAlternativeStreamFormats_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((e.AddedItems == null) || (e.AddedItems.Count <= 0))
                return;

            _chDef.AlternativeStreamSettings.StreamFormat = (VideoStreamFormats)e.AddedItems[0];
        }

        /// <summary>
        /// Opens the schedule editor for the template. When channels had differing schedules the
        /// template has none, so the user is asked first, and any answer other than Yes cancels.
        /// </summary>
        private void ConfigureRecordByScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_hasNotEmptyWeekIntervals && (_chDef.ArchiveSheduleWeekIntervals == null))
                if (McMessageBox.Show(this,
                                       Localization.Strings.Configurator.SecObjectSettingsEditor.EditWithDifferentSchedules,
                                       Localization.Strings.Configurator.SecObjectSettingsEditor.EditWithDifferentSchedulesTitle,
                                       McMessageBoxButton.YesNoCancel,
                                       MessageBoxType.Question) != MessageBoxResult.Yes)
                {
                    return;
                }

            using (var sh = new RecordingSchedule())
            {
                try
                {
                    // Widens the dialog to the primary screen width less 80 when that is positive.
                    // A failure is logged and the default width is kept.
                    if (SystemParameters.PrimaryScreenWidth - 80 > 0)
                        sh.Width = SystemParameters.PrimaryScreenWidth - 80;
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, "doiodsdf");
                }

                // The editor starts from the template's schedule, which may be null.
                var vm = new RecordingScheduleVm(Localization.Strings.Configurator.ChannelSettingsEditor.RecordBySheduleTitle) { InitialWeekIntervals = _chDef.ArchiveSheduleWeekIntervals };
                sh.DataContext = vm;
                var dv = new SelectActionTemplate
                {
                    Title = Localization.Strings.Configurator.ChannelSettingsEditor.RecordBySheduleTitle,
                    SubTitle = _chDef.Name + " (" + _chDef.Ip + ")",
                    TemplateContent = sh,
                };
                var dlg = new DialogWindow(this, Localization.Strings.Configurator.ChannelSettingsEditor.RecordBySheduleWndTitle, dv)
                {
                    Background = new SolidColorBrush(Color.FromArgb(255, 0xFF, 0xF5, 0xDC)),
                    MinWidth = 640,
                    MinHeight = 260
                };


                // Only a confirmed dialog replaces the template's schedule. Channels change only
                // when the archive settings are applied with schedule mode selected.
                if (dlg.ShowDialog() == true)
                    _chDef.ArchiveSheduleWeekIntervals = vm.ResultSheduleWeekIntervals;
            }
        }

        /// <summary>
        /// Optimized-analysis pair, the reverse of DetectFpsRB_Checked.
        /// </summary>
        private void DetectOptimizedRB_OnChecked(object sender, RoutedEventArgs e)
        {
            _chDef.IsUseOprimizedAnalyzeTemp = true;
            _chDef.IsUseAnalyzeTemp = false;
        }

        /// <summary>
        /// An indeterminate state writes nothing to the template.
        /// </summary>
        private void DetectOptimizedIFrameOnly_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox) sender;
            if (checkBox.IsChecked == null)
                return;
            _chDef.UseOnlyIFrame = checkBox.IsChecked.Value;
        }

        /// <summary>
        /// Keeps the deepness controls linked: a new maximum becomes the upper bound of the minimum
        /// control. Example: a maximum of 20 days sets the minimum control's Max to 20.
        /// </summary>
        private void OnArchiveMaxDeepnessTimeValueChanged(object sender, EventArgs e)
        {
            var editor = sender as DayAndHourSetter;
            if (editor == null)
                return;
            ArchiveMaxDeepnessTimeControl.Current = editor.Current;
            ArchiveMinDeepnessTimeControl.Max = editor.Current;
        }

        /// <summary>
        /// The mirror case: a new minimum becomes the lower bound of the maximum control.
        /// </summary>
        private void OnArchiveMinDeepnessTimeValueChanged(object sender, EventArgs e)
        {
            var editor = sender as DayAndHourSetter;
            if (editor == null)
                return;
            ArchiveMinDeepnessTimeControl.Current = editor.Current;
            ArchiveMaxDeepnessTimeControl.Min = editor.Current;
        }

        /// <summary>
        /// As with the other applies, the refresh runs whether or not the user confirmed.
        /// </summary>
        private void bApplyGeoInfoSettings_Click(object sender, RoutedEventArgs e)
        {
            if (GUIcommon.ConfirmDlg(this, Localization.Strings.Configurator.SecObjectSettingsEditor.GeoSettingsQuestion))
            {
                ApplyActionToAllChannels(ApplyGeoInfoSettingsToChannel);
            }

            if (RefreshDelegate != null) RefreshDelegate(this, new EventArgs());
        }

        private void CbTimeZones_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Converts a group flag for a three-state checkbox. Mediate becomes null (indeterminate),
        /// and NotSet, which occurs when there are no channels, shows as unchecked. Any value
        /// outside the enum throws.
        /// </summary>
        private static bool? GroupFlagToNullableBool(GroupFlag groupFlag)
        {
            switch (groupFlag)
            {
                case GroupFlag.Enabled:
                    return true;
                case GroupFlag.NotSet:
                case GroupFlag.Disabled:
                    return false;
                case GroupFlag.Mediate:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Converts a layer's nullable enabled flag for the merge, where null becomes Mediate.
        /// </summary>
        private static GroupFlag NullableBoolToGroupFlag(bool? value)
        {
            if (value == null) return GroupFlag.Mediate;

            if (value.Value == true)
                return GroupFlag.Enabled;

            if (value.Value == false)
                return GroupFlag.Disabled;

            return GroupFlag.NotSet;
        }

        /// <summary>
        /// On focus loss, normalizes the deepness values of the archive controls and both layer
        /// editors first, then the layers' frame rates.
        /// </summary>
        private void OnArchiveThinningSettingsFocusLost(object sender, RoutedEventArgs e)
        {
            NormalizingArchiveThinningSettingsHelper.NormalizeArchiveThinningDeepnessSettings(
                sender,
                ArchiveMinDeepnessTimeControl,
                ArchiveMaxDeepnessTimeControl,
                ArchiveThinningLayerSettingsEditor1,
                ArchiveThinningLayerSettingsEditor2);

            NormalizingArchiveThinningSettingsHelper.NormalizeArchiveThinningFpsSettings(
                sender,
                ArchiveThinningLayerSettingsEditor1,
                ArchiveThinningLayerSettingsEditor2);
        }

        /// <summary>
        /// Returns while no template exists, as before the first ReInitialize.
        /// </summary>
        private void CheckBoxArchiveThinningEnabled_OnChecked(object sender, RoutedEventArgs e)
        {
            if (_chDef == null)
                return;

            var checkbox = sender as CheckBox;
            if (checkbox == null)
                return;

            if (checkbox.IsChecked == true)
                ThinningSettingsTurnOn();
            else
                ThinningSettingsTurnOff();
        }

        /// <summary>
        /// Turning thinning off returns the archive maximum to the deepest thinning stage: layer
        /// 2's deepness when layer 2 is enabled, otherwise layer 1's.
        /// </summary>
        private void ThinningSettingsTurnOff()
        {
            var l2Enabled = ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked == true;

            if (l2Enabled)
            {
                ArchiveMaxDeepnessTimeControl.Current = ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Current;
            }
            else
            {
                ArchiveMaxDeepnessTimeControl.Current =
                    ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Current;
            }
        }

        /// <summary>
        /// Turning thinning on shrinks the full-rate archive to the minimum deepness and hands the
        /// old maximum to the layers. Example with min 7 and max 30 days and layer 2 on: the
        /// archive maximum becomes 7, layer 2 gets 30 and layer 1 gets 18.5, both with Min 7. With
        /// only layer 1 on, both layer editors get bounds from 7 to 30 and keep their values.
        /// </summary>
        private void ThinningSettingsTurnOn()
        {
            var l1Enabled = ArchiveThinningLayerSettingsEditor1.CheckBoxLayerEnabled.IsChecked == true;
            var l2Enabled = ArchiveThinningLayerSettingsEditor2.CheckBoxLayerEnabled.IsChecked == true;

            var archMaxDeepness = ArchiveMaxDeepnessTimeControl.Current;
            var archMinDeepness = ArchiveMinDeepnessTimeControl.Current;
            ArchiveMaxDeepnessTimeControl.Current = archMinDeepness;

            if (l2Enabled)
            {
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Current = archMaxDeepness;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Min = archMinDeepness;

                var halfBound = (archMinDeepness + archMaxDeepness)/2;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Current = halfBound;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Min = archMinDeepness;
            }
            else if (l1Enabled)
            {
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Max = archMaxDeepness;
                ArchiveThinningLayerSettingsEditor1.DeepnessEditor.Min = archMinDeepness;

                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Max = archMaxDeepness;
                ArchiveThinningLayerSettingsEditor2.DeepnessEditor.Min = archMinDeepness;
            }
        }
    }
}
