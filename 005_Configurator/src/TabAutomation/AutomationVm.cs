/*
 * Backs an automation screen. When a tree item is selected, the item is handed to a child view
 * model that works on a whole security object. For channel items, this class also rebuilds the
 * per-channel settings view models from the shared CommonConfig. The constructor stores the
 * services that FillSecChannel later passes to each new child. It also creates a single
 * AutomationVmForSecObject and relays that child's move-in-camera request through this class's own
 * event. SelectionChanged is the entry point: it sets SelectedItem, which updates the child and
 * the header name, and then rebuilds the channel view models only for channel items.
 */
using System;
using System.Linq.Expressions;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Config;
using Configurator.Common;
using Configurator.TabAutomation.ExternalSystems;
using Configurator.TabAutomation.TabSchedule;
using Configurator.TabAutomation.TabScenario;
using Configurator.TabCameras;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.TabAnalyze;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.GuiEngine;

namespace Configurator.TabAutomation
{
    internal class AutomationVm : BaseViewModel, IDisposable
    {
        public AutomationVm(CommonConfig config, IActionSettingsControlFactory actionSettingsControlFactory,
            IDeviceInfoProvider deviceInfoProvider, IWindowPresenter windowPresenter, 
            IPluginSettings pluginSettings, IUserInteractiveService userInteractiveService, IPluginClientToolSet pluginClientToolSet, 
            Action finishLoading, bool canUserModifyCameras)
        {
            FinishLoading = finishLoading;
            
            _actionSettingsControlFactory = actionSettingsControlFactory;
            _deviceInfoProvider = deviceInfoProvider;
            _windowPresenter = windowPresenter;
            _pluginSettings = pluginSettings;
            _pluginClientToolSet = pluginClientToolSet;
            _canUserModifyCameras = canUserModifyCameras;
            _userInteractiveService = userInteractiveService;
            CommonConfig = config;

            // Created once and reused for every selection. Subscribing here means a request raised
            // by the child comes out as this class's MoveInCameraRequested.
            AutomationVmForSecObject = new AutomationVmForSecObject(config, actionSettingsControlFactory, windowPresenter, userInteractiveService, 
                _pluginClientToolSet, canUserModifyCameras);
            AutomationVmForSecObject.MoveInCameraRequested += MoveInCamera;
        }

        public Action FinishLoading { get; private set; }
        public event Action MoveInCameraRequested;

        public CommonConfig CommonConfig { get; private set; }
        public AutomationVmForSecObject AutomationVmForSecObject
        {
            get { return NotifyPropertyGet(() => AutomationVmForSecObject); }
            private set { NotifyPropertySet(() => AutomationVmForSecObject, value); }
        }

        public string SelectedItemName
        {
            get { return NotifyPropertyGet(() => SelectedItemName); }
            private set { NotifyPropertySet(() => SelectedItemName, value); }
        }

        public ChannelTreeViewModel SelectedItem
        {
            get { return NotifyPropertyGet(() => SelectedItem); }
            // Order matters: the value is stored, then forwarded to the child, whose setter
            // refills its per-channel counts from the configuration, and only then is the header
            // name derived. value.Description is read directly, so the item must not be null.
            set
            {
                NotifyPropertySet(() => SelectedItem, value);
                AutomationVmForSecObject.SelectedItem = value;
                SelectedItemName = ChannelAndObjectNameFitter.TrimObjectNameForHeader(value.Description);
            }
        }

        public ScenarioListVm ScenarioListVm
        {
            get { return NotifyPropertyGet(() => ScenarioListVm); }
            private set { NotifyPropertySet(() => ScenarioListVm, value); }
        }

        public ScheduledTaskSettingsVm ScheduledTaskSettingsVm
        {
            get { return NotifyPropertyGet(() => ScheduledTaskSettingsVm); }
            private set { NotifyPropertySet(() => ScheduledTaskSettingsVm, value); }
        }

        public BasicCameraSettingsVm BasicCameraSettingsVm
        {
            get { return NotifyPropertyGet(() => BasicCameraSettingsVm); }
            private set { NotifyPropertySet(() => BasicCameraSettingsVm, value); }
        }

        public ExternalSystemsVm ExternalSystemsVm
        {
            get { return NotifyPropertyGet(() => ExternalSystemsVm); }
            private set { NotifyPropertySet(() => ExternalSystemsVm, value); }
        }

        public void Dispose()
        {
            return;
        }

        /// <summary>
        /// Takes the newly selected tree item, which must not be null. Every item type updates the
        /// child view model, but only Channel items rebuild the settings view models. For other
        /// types, the previous ScenarioListVm, ScheduledTaskSettingsVm, BasicCameraSettingsVm and
        /// ExternalSystemsVm stay as they were.
        /// </summary>
        public void SelectionChanged(ChannelTreeViewModel item)
        {
            SelectedItem = item;
            if (item.TreeItemType == TreeItemType.Channel)
            {
                FillSecChannel(item);
            }
        }

        /// <summary>
        /// Forwards the child's request to subscribers of this class; with no subscribers nothing
        /// happens.
        /// </summary>
        private void MoveInCamera()
        {
            if (MoveInCameraRequested != null)
                MoveInCameraRequested();
        }
        
        /// <summary>
        /// Looks up the channel by the item's id and returns early, leaving all four settings view
        /// models unchanged, when the configuration has no such channel. Otherwise it builds new
        /// view models that share one ChannelSettings instance, so the basic, scenario and
        /// external-systems views each work on a section of the same channel settings object.
        /// </summary>
        private void FillSecChannel(ChannelTreeViewModel item)
        {
            var id = item.Description.Id;
            var channel = CommonConfig.ChannelsConfig.GetChannel(id);
            if (channel == null)
                return;

            var channelSettings = new ChannelSettings(channel, CommonConfig);
            var basicSettings = new ChannelBasicSettings(channel);
            BasicCameraSettingsVm = new BasicCameraSettingsVm(false, channelSettings.ChannelConnectionSettings, 
                channelSettings.ChannelMotionDetectionSettings, _deviceInfoProvider, basicSettings);
            // A device type id of Guid.Empty means no camera model has been picked for this
            // channel.
            BasicCameraSettingsVm.ModelNotSelected = BasicCameraSettingsVm.DevTypeId == Guid.Empty;

            var sheduleWizardProvider = new ScheduleWizardProvider();
            var serverActionTypeProvider = new ServerActionTypeProvider();
            var channelScheduledTaskSettings = new ChannelScheduledTaskSettings(channel);
            // Gets fresh schedule wizard and server action type providers on every rebuild,
            // together with the channel itself and the stored services.
            ScheduledTaskSettingsVm = new ScheduledTaskSettingsVm(channelScheduledTaskSettings,
                sheduleWizardProvider, serverActionTypeProvider, _actionSettingsControlFactory, 
                channel, _pluginClientToolSet, _canUserModifyCameras, _userInteractiveService);
            ScenarioListVm = new ScenarioListVm(channelSettings.ChannelGeneralSettings, _windowPresenter, CommonConfig, _actionSettingsControlFactory, 
                _canUserModifyCameras, _userInteractiveService);

            // ExternalSystemsVm has to be created after BasicCameraSettingsVm, because it reads
            // IsPersee and IsSpecialRecorderLicenseActive from the instance built just above.
            var providerEvents = new EventProcessorsProvider();
            var isSpecialRecorder = BasicCameraSettingsVm.IsSpecialRecorderLicenseActive;
            ExternalSystemsVm = new ExternalSystemsVm(channelSettings.ChannelEventProcessorsSettings, _pluginSettings, providerEvents, 
                BasicCameraSettingsVm.IsPersee, isSpecialRecorder, _canUserModifyCameras);
        }

        /// <summary>
        /// Services captured at construction and passed unchanged to every child view model built
        /// in FillSecChannel.
        /// </summary>
        private readonly IActionSettingsControlFactory _actionSettingsControlFactory;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IPluginSettings _pluginSettings;
        private readonly IPluginClientToolSet _pluginClientToolSet;
        /// <summary>
        /// The same flag the child receives at construction; here it is forwarded to each rebuilt
        /// settings view model.
        /// </summary>
        private readonly bool _canUserModifyCameras;
    }
}
