/*
 * Builds the list of analytics entries for one camera channel and keeps the channel's perspective
 * flag in step with it. ReInitFullAnalyticsList clears the collection, adds three built-in items
 * and one PluginAnalyticItem for each plugin definition, and sorts the result by a fixed rating
 * table. It then activates each plugin item whose GUID is attached to the channel and that is
 * enabled. Toggling IsPerspectiveActive writes the flag into the shared settings and rebuilds the
 * list, because items read that flag when they are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Gardalor.GUI;
using Gardalor.Analysis;
using Gardalor.Config;
using Configurator.SettingsValidator.Analytics;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.Common;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization;
using Strings = Localization.Strings;
using System.Collections.ObjectModel;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras.TabAnalyze.Perspective;

namespace Configurator.TabCameras.TabAnalyze
{
    internal class ChannelAnalyzeSettingsVm : BaseViewModel
    {
        private readonly IChannelServerProvider _channelServerProvider;
        private readonly IAnalystMapProvider _analystMapProvider;
        private readonly BasicCameraSettingsVm _basicCameraSettingsVm;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFrameDecodingService _frameDecodingService;
        private readonly ICommonConfigReader _commonConfigReader;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IRtChannelsProvider _rtChannelsProvider;
        private readonly IPluginSettings _pluginSettings;

        /// <summary>
        /// Maps each plugin GUID, stored lowercase, to its display rank. Lower ranks sort first,
        /// several GUIDs can share a rank, and a GUID that is not listed sorts after all listed
        /// ones.
        /// </summary>
        private readonly Dictionary<string, int> _analyticsRatings = new Dictionary<string, int>
        {
            {"57EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 1},
            {"86C4DA90-11F3-4EF6-9420-8EAEB1D565A0".ToLowerInvariant(), 2},
            {"19E81851-F745-4F71-AE70-1D4B7BC3900B".ToLowerInvariant(), 3},
            {"3FD6A594-8795-44F9-B1E1-8D53112E518C".ToLowerInvariant(), 3},
            {"5E779E1C-6AC9-4561-A004-1F4B11760B31".ToLowerInvariant(), 4},
            {"b102c212-4e53-3ba0-83a3-e761274bcba9".ToLowerInvariant(), 4},
            {"EDF48EE0-55B0-75C0-93A0-98E739AA6124".ToLowerInvariant(), 5},
            {"11EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 6},
            {"A20F7DEA-F95E-4259-854D-85A2CC3D63D2".ToLowerInvariant(), 7},
            {"07EA4B56-559B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 8},
            {"F41B3543-2738-4D8B-9FCE-E2399A7E9220".ToLowerInvariant(), 9},
            {"EDF48EE0-78B0-45C0-93A0-98E739996124".ToLowerInvariant(), 10},
            {"65051ABD-6493-4078-A187-628A1E04FCEF".ToLowerInvariant(), 11},
            {"90CCBB3C-1394-4C55-AF89-C160679F05D0".ToLowerInvariant(), 12},
            {"a202c213-5e53-4ba0-93a3-a761274bcba8".ToLowerInvariant(), 12},
            {"C1E048A3-362B-4902-B588-51EA50A4B497".ToLowerInvariant(), 13},
            {"35FC4843-AE5F-4954-8C38-B899224ED576".ToLowerInvariant(), 14},
            {"37EA4B56-949B-4AB7-B8A7-80EB116BF56D".ToLowerInvariant(), 15},
            {"87206A47-7423-4060-B4EC-A9EFC518EA78".ToLowerInvariant(), 15},
        };

        public event Action TreeSettingsChanged;

        /// <summary>
        /// Each status change from this validator is copied into RotationModeValidationResult.
        /// </summary>
        private readonly RotationModeWithAnalyticsValidator _analyticsValidator = new RotationModeWithAnalyticsValidator();

        public ChannelAnalyzeSettingsVm(
            IChannelAnalyticsSettings channelAnalyticsSettings,
            IDeviceInfoProvider deviceInfoProvider,
            IChannelsConfigReader channelsConfigReader,
            IRtChannelsProvider rtChannelsProvider,
            IFrameDecodingService frameDecodingService,
            IPluginSettings pluginSettings,
            IChannelServerProvider channelServerProvider,
            IAnalystMapProvider analystMapProvider,
            ICommonConfigReader commonConfigReader,
            IWindowPresenter windowPresenter,
            BasicCameraSettingsVm basicCameraSettingsVm,
            ConfiguratorServerInfo configuratorServerInfo)
        {
            _windowPresenter = windowPresenter;
            _deviceInfoProvider = deviceInfoProvider;
            _frameDecodingService = frameDecodingService;
            _rtChannelsProvider = rtChannelsProvider;
            _pluginSettings = pluginSettings;
            _channelServerProvider = channelServerProvider;
            _analystMapProvider = analystMapProvider;
            _commonConfigReader = commonConfigReader;
            _basicCameraSettingsVm = basicCameraSettingsVm;
            _configuratorServerInfo = configuratorServerInfo;
            ChannelsConfigReader = channelsConfigReader;
            FrameDecodingService = frameDecodingService;
            ChannelAnalyticsSettings = channelAnalyticsSettings;

            // Must exist before the IsPerspectiveActive assignment below, because that setter
            // rebuilds the list into this collection.
            AnalyticItems = new ObservableCollection<AnalyticItem>();

            // Subscribed before the first UpdateValidationObject call, so any status raised by
            // that call already reaches RotationModeValidationResult.
            _analyticsValidator.ValidationStatusChanged += OnValidationStatusChanged;
            _analyticsValidator.UpdateValidationObject(ChannelAnalyticsSettings);

            ChangePerspectiveSettingsCommand = new RelayCommand(ChangePerspectiveSettings);

            var isSpecialRecorder = _basicCameraSettingsVm.IsSpecialRecorderLicenseActive;

            // Goes through the setter, which writes the value back, clears PerspectiveSettings
            // when the value is false, and builds the analytics list even under the special
            // recorder licence.
            IsPerspectiveActive = ChannelAnalyticsSettings.IsPerspectiveActive;

            IsPerspectiveEnabled = !_basicCameraSettingsVm.IsPersee && !isSpecialRecorder;

            // Under the special recorder licence, the interactive search, sound and face flags are
            // cleared and all attached analysts removed, while the items already built stay in the
            // list. Otherwise the list is built a second time.
            if (isSpecialRecorder)
            {
                ChannelAnalyticsSettings.IsInteractiveSearchActive = false;
                ChannelAnalyticsSettings.IsSoundDetectorActive = false;
                ChannelAnalyticsSettings.IsFaceDetectorActive = false;
                ChannelAnalyticsSettings.AttachedAnalystsForEditing.Clear();
            }
            else
            {
                ReInitFullAnalyticsList();
            }
        }

        public ValidationResult RotationModeValidationResult
        {
            get { return NotifyPropertyGet(() => RotationModeValidationResult); }
            private set { NotifyPropertySet(() => RotationModeValidationResult, value); }
        }

        public ObservableCollection<AnalyticItem> AnalyticItems
        {
            get { return NotifyPropertyGet(() => AnalyticItems); }
            private set { NotifyPropertySet(() => AnalyticItems, value); }
        }

        public bool IsPerspectiveEnabled
        {
            get { return NotifyPropertyGet(() => IsPerspectiveEnabled); }
            private set { NotifyPropertySet(() => IsPerspectiveEnabled, value); }
        }

        public ICommand ChangePerspectiveSettingsCommand
        {
            get { return NotifyPropertyGet(() => ChangePerspectiveSettingsCommand); }
            private set { NotifyPropertySet(() => ChangePerspectiveSettingsCommand, value); }
        }

        public bool IsPerspectiveActive
        {
            get { return NotifyPropertyGet(() => IsPerspectiveActive); }
            set
            {
                NotifyPropertySet(() => IsPerspectiveActive, value);
                // Written before the rebuild, because each new item's SetActivity reads
                // ChannelAnalyticsSettings.IsPerspectiveActive to decide whether
                // perspective-dependent plugins are enabled.
                ChannelAnalyticsSettings.IsPerspectiveActive = value;
                if (value == false)
                {
                    // Turning perspective off drops the stored geometry, so the next edit starts
                    // again from the defaults in ChangePerspectiveSettings.
                    ChannelAnalyticsSettings.PerspectiveSettings = null;
                }
                ReInitFullAnalyticsList();
            }
        }

        public IChannelsConfigReader ChannelsConfigReader { get; }

        public IFrameDecodingService FrameDecodingService { get; }

        public IChannelAnalyticsSettings ChannelAnalyticsSettings { get; }

        private void ChangePerspectiveSettings(object o)
        {
            // Seeds default values the first time, so the editor always receives a non-null
            // PerspectiveSettings.
            if (ChannelAnalyticsSettings.PerspectiveSettings == null)
            {
                ChannelAnalyticsSettings.PerspectiveSettings = new PerspectiveInitialiseSettings
                {
                    X1 = 0.75,
                    Y1 = 0.0,
                    H1 = 0.25,
                    X2 = 0.25,
                    Y2 = 0.8333333333333334,
                    H2 = 0.16666666666666666,
                };
            }
            var vm = new PerspectiveSettingsEditorViewModel(
                FrameDecodingService,
                Strings.Configurator.ChannelTab.PerspectiveSettings,
                ChannelAnalyticsSettings,
                ChannelsConfigReader,
                ChannelAnalyticsSettings.PerspectiveSettings);
            var options = new WindowPresenterOptions(false, WindowBottomButtons.OkCancel, false);
            _windowPresenter.ShowOkCancel(vm, options);
        }

        private void OnValidationStatusChanged(ValidationResult validationResult)
        {
            RotationModeValidationResult = validationResult;
        }

        private void OnTreeSettingsChanged()
        {
            TreeSettingsChanged?.Invoke();
        }

        /// <summary>
        /// Every item is added before sorting, and the plugin activation pass inside
        /// InitializeExternalPlugins runs only after all plugin items exist.
        /// </summary>
        private void ReInitFullAnalyticsList()
        {
            AnalyticItems.Clear();
            InitializeCustomAnalyticItems();
            InitializeExternalPlugins();
            SortAnalyticsItems();
        }

        private void SortAnalyticsItems()
        {
            // The collection is sorted through a copy and refilled, so the bound collection sees a
            // clear followed by adds.
            var listToSort = AnalyticItems.ToList();
            // Sorts by ascending rank: with ranks 2 and 5 the comparer returns -1 and the rank-2
            // item comes first. Two unlisted items both get int.MaxValue and compare equal.
            // List.Sort is not stable, so items of equal rank keep no guaranteed order.
            listToSort.Sort((item1, item2) =>
            {
                var item1Rating = int.MaxValue;
                var item2Rating = int.MaxValue;
                if (_analyticsRatings.ContainsKey(item1.PluginId.ToLowerInvariant()))
                {
                    item1Rating = _analyticsRatings[item1.PluginId.ToLowerInvariant()];
                }
                if (_analyticsRatings.ContainsKey(item2.PluginId.ToLowerInvariant()))
                {
                    item2Rating = _analyticsRatings[item2.PluginId.ToLowerInvariant()];
                }
                if (item2Rating == item1Rating)
                {
                    return 0;
                }
                if (item2Rating > item1Rating)
                {
                    return -1;
                }
                return 1;
            });

            AnalyticItems.Clear();
            foreach (var item in listToSort)
            {
                AnalyticItems.Add(item);
            }
        }

        private void InitializeCustomAnalyticItems()
        {
            // Only the interactive search and face detector items forward TreeSettingsChanged; the
            // sound item is not subscribed.
            var interactiveSearchAnalyticItem = new InteractiveSearchAnalyticItem(ChannelAnalyticsSettings, _windowPresenter, _basicCameraSettingsVm);
            interactiveSearchAnalyticItem.TreeSettingsChanged += OnTreeSettingsChanged;
            AnalyticItems.Add(interactiveSearchAnalyticItem);

            var soundDetectorAnalyticItem = new SoundDetectorAnalyticItem(ChannelAnalyticsSettings, _deviceInfoProvider, _rtChannelsProvider,
                _frameDecodingService, _windowPresenter, _basicCameraSettingsVm);
            AnalyticItems.Add(soundDetectorAnalyticItem);

            var faceDetectorAnalyticItem = new FaceDetectorAnalyticItem(ChannelAnalyticsSettings, _windowPresenter, _basicCameraSettingsVm);
            faceDetectorAnalyticItem.TreeSettingsChanged += OnTreeSettingsChanged;
            AnalyticItems.Add(faceDetectorAnalyticItem);
        }

        private void InitializeExternalPlugins()
        {
            var analytics = _analystMapProvider.GetAllPluginDefinitions();
            // With no definitions, only the built-in items are sorted.
            if (analytics == null)
            {
                return;
            }

            foreach (var plugDef in analytics)
            {
                CreateAnalystItem(plugDef);
            }

            foreach (var item in AnalyticItems)
            {
                // Built-in items keep the activation they set for themselves.
                if (!(item is PluginAnalyticItem))
                {
                    continue;
                }

                if (_basicCameraSettingsVm.IsPersee)
                {
                    // In Persee mode, only the plugin whose PluginId exactly equals this string is
                    // activated. Unlike the rating lookup, this comparison is case-sensitive.
                    item.SetActive(item.PluginId == "19E81851-F745-4F71-AE70-1D4B7BC3900B");
                    continue;
                }

                if (item.PluginId == "19E81851-F745-4F71-AE70-1D4B7BC3900B")
                {
                    item.SetActive(false);
                    continue;
                }
                var hasAttachedAnalytic = false;

                // A plugin is activated only if its GUID is attached and it is currently enabled.
                // For example, an attached perspective-dependent plugin is disabled by the base
                // rules while perspective is off, so it is deactivated here.
                foreach (var guid in ChannelAnalyticsSettings.AttachedAnalystsForEditing)
                {
                    if (item.PluginDefinition.PluginType.GUID.Equals(guid) && item.IsEnabled)
                    {
                        hasAttachedAnalytic = true;
                        item.SetActive(true);
                        break;
                    }
                }
                if (hasAttachedAnalytic == false)
                {
                    item.SetActive(false);
                }
            }
        }

        private void CreateAnalystItem(PluginDefinition plugDef)
        {
            // Only one GUID needs perspective. The motion detector is needed unless the GUID is in
            // AnalyticsNotRequiredMcMotionDetector.
            var isPerspectiveRequired = IsRequiredPerspective(plugDef);
            var pluginGuid = plugDef.PluginType.GUID;
            var isMotionDetectorRequired = !AnalyticsMapHelper.AnalyticsNotRequiredMcMotionDetector.Contains(pluginGuid);
            var externalPluginAnalyticItem = new PluginAnalyticItem(plugDef, ChannelAnalyticsSettings, _pluginSettings, _channelServerProvider, isPerspectiveRequired, isMotionDetectorRequired,
                _commonConfigReader, _rtChannelsProvider, _frameDecodingService, _basicCameraSettingsVm, _configuratorServerInfo);
            AnalyticItems.Add(externalPluginAnalyticItem);
        }

        private bool IsRequiredPerspective(PluginDefinition plugDef)
        {
            return plugDef.PluginType.GUID == Guid.Parse("65051ABD-6493-4078-A187-628A1E04FCEF");
        }
    }
}
