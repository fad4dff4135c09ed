/*
 * Edits the settings of several channels of one security object at once.
 * CreateChannelSettingsEditorVm must be called first. It clones each channel the current user may
 * modify, builds the shared settings objects and the child editor, and clears IsLoading. On OK,
 * TryProcessOkAsync runs on a worker thread. It applies the edited clones against the original
 * channels, applies permissions, and refreshes test and validation status. IsApplying blocks both
 * OK and Cancel while that work runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Configurator.Common;
using Configurator.MainMenu;
using Configurator.TabCameras;
using Configurator.TabCameras.TestConnection;
using Configurator.TabPermissions;
using Configurator.TabCamerasForSecObject.CommonConfigLogic;
using GUISDK.GuiEngine;
using Localization.Strings.Configurator;
using Strings = Localization.Strings.Configurator;
using MelneDorSDK;

namespace Configurator.TabCamerasForSecObject
{
    [View(typeof(ChannelsGroupEditor))]
    internal class ChannelsGroupEditorVm : ViewModelWithOkCancelOptions
    {
        private readonly CommonConfig _commonConfig;
        private readonly SecObject _secObj;
        private readonly IAccessRightProvider _accessProvider;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IChannelsTestingStatusStorage _channelsTestingStatusStorage;
        private readonly ICamerasViewModelsFactory _camerasViewModelsFactory;
        private readonly IChannelServerProvider _channelServerProvider;
        /// <summary>
        /// Clones of only the channels the current user may modify; the settings objects and child
        /// editors are handed these copies, not the originals.
        /// </summary>
        private readonly List<SecChannel> _channelsForModify = new List<SecChannel>();
        /// <summary>
        /// Every channel returned by GetAllChannels, including ones the user may not modify; these
        /// are the target of applying and of the status updates.
        /// </summary>
        private readonly List<SecChannel> _originalChannels = new List<SecChannel>();
        /// <summary>
        /// Set by the child editor's TestableSettingsChanged event; on OK it decides whether every
        /// channel's connection test status is reset.
        /// </summary>
        private bool _testableSettingsWasChanged;
        private ObjectSettings _objectSettings;
        public ChannelsGroupEditorVm(CommonConfig commonConfig, SecObject secObj,
            IAccessRightProvider accessProvider, IDeviceInfoProvider deviceInfoProvider,
            string title, IChannelsTestingStatusStorage channelsTestingStatusStorage,
            ICamerasViewModelsFactory camerasViewModelsFactory,
            IChannelServerProvider channelServerProvider)
            : base(title)
        {
            // Stays true from construction until CreateChannelSettingsEditorVm finishes, and again
            // while OK is being applied.
            IsLoading = true;
            _commonConfig = commonConfig;
            _secObj = secObj;
            _accessProvider = accessProvider;
            _deviceInfoProvider = deviceInfoProvider;
            _channelsTestingStatusStorage = channelsTestingStatusStorage;
            _camerasViewModelsFactory = camerasViewModelsFactory;
            _channelServerProvider = channelServerProvider;
        }

        public ChannelSettingsEditorVm ChannelSettingsEditorVm
        {
            get { return NotifyPropertyGet(() => ChannelSettingsEditorVm); }
            private set { NotifyPropertySet(() => ChannelSettingsEditorVm, value); }
        }

        public string ChannelsCountInfoText
        {
            get { return NotifyPropertyGet(() => ChannelsCountInfoText); }
            private set { NotifyPropertySet(() => ChannelsCountInfoText, value); }
        }

        public bool IsLoading
        {
            get { return NotifyPropertyGet(() => IsLoading); }
            private set { NotifyPropertySet(() => IsLoading, value); }
        }

        public bool IsApplying
        {
            get { return NotifyPropertyGet(() => IsApplying); }
            private set
            {
                NotifyPropertySet(() => IsApplying, value);
                // Cancel depends on IsApplying, so the view must re-query CanProcessCancel
                // whenever this changes.
                NotifyCanCancelChanged();
            }
        }

        public void CreateChannelSettingsEditorVm()
        {
            var channels = _secObj.GetAllChannels();
            // The live channels are kept for applying later; only the permitted ones are cloned
            // for editing. With 5 channels of which the user may modify 3, _originalChannels holds
            // 5 and _channelsForModify 3 clones.
            _originalChannels.AddRange(channels);
            foreach (var secChannel in channels)
            {
                if (_accessProvider.CanCurrentUserModifyChannelSettings(secChannel.Id))
                {
                    _channelsForModify.Add(secChannel.Clone());
                }
            }

            _objectSettings = new ObjectSettings(_channelsForModify, _secObj.Name, _deviceInfoProvider, _commonConfig, _channelServerProvider);
            // The count shown is of editable clones, not of all channels in the object.
            ChannelsCountInfoText = string.Format(Strings.ChannelsGroupEditor.ChannelsForEditing, _channelsForModify.Count);

            var channelsIds = _channelsForModify.Select(channel => channel.Id).ToList();

            // Feature answers are built from all channels, not only the editable ones, so a
            // feature offered by any device of the object shows up in the editor.
            var objectInfoProvider = new ObjectFeaturesInfoProvider(channels, _deviceInfoProvider);
            var permissionsSettingsManager = new MultiPermissionsToOneChannelSettings(channelsIds, _commonConfig);
            var connectionFeatures = new OneChannelConnectionFeatures(_deviceInfoProvider);
            // The cast requires the injected provider to be a DeviceInfoProvider instance; any
            // other IDeviceInfoProvider throws InvalidCastException here.
            var basicSettings = new MultiChannelBasicSettings(_channelsForModify, connectionFeatures, (DeviceInfoProvider)_deviceInfoProvider);
            var basicCameraSettingsVm = new BasicCameraSettingsVm(true, _objectSettings.ChannelConnectionSettings, _objectSettings.ChannelMotionDetectionSettings,
                _deviceInfoProvider, basicSettings);

            ChannelSettingsEditorVm = _camerasViewModelsFactory.CreateChannelSettingsEditorVm(
                basicCameraSettingsVm, _objectSettings, permissionsSettingsManager, objectInfoProvider, ChannelsCountInfoText);
            ChannelSettingsEditorVm.InitViewModels();
            // The handler is attached after InitViewModels, so a TestableSettingsChanged raised
            // during initialization does not set the flag.
            ChannelSettingsEditorVm.TestableSettingsChanged += ChannelSettingsEditorVmOnTestableSettingsChanged;
            IsLoading = false;
        }

        private void ChannelSettingsEditorVmOnTestableSettingsChanged()
        {
            _testableSettingsWasChanged = true;
        }

        protected override bool CanProcessOk(object o)
        {
            if (IsApplying) return false;
            // Until CreateChannelSettingsEditorVm has run, the child editor is null and the
            // null-conditional compare yields false, so OK stays disabled.
            return ChannelSettingsEditorVm?.AreSettingsCorrect() == true;
        }

        public override bool CanProcessCancel(object o)
        {
            return !IsApplying;
        }

        protected override async System.Threading.Tasks.Task<bool> TryProcessOkAsync()
        {
            IsLoading = true;
            IsApplying = true;
            var applied = true;
            // The apply work runs on a thread-pool thread; the flag set inside is read only after
            // the await completes.
            await System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // Channel settings are written first, then permissions. If either throws, the
                    // later steps are skipped, the error is logged and false is returned.
                    GroupEditorApplier.ApplyNewSettings(_originalChannels, _channelsForModify, _accessProvider, _objectSettings);
                    ChannelSettingsEditorVm.ApplyChangesForPermissions();
                    // When a testable setting changed, every original channel, edited or not, goes
                    // back to NotYetRun.
                    if (_testableSettingsWasChanged)
                    {
                        foreach (var secChannel in _originalChannels)
                        {
                            _channelsTestingStatusStorage.ChangeChannelTestingStatus(secChannel.Id, ChannelConnectionTestStatus.NotYetRun);
                        }
                    }
                    UpdateSubChannelState();
                }
                catch (Exception e)
                {
                    e.Log("error while apply settings on all channels");
                    applied = false;
                }
            });
            // Reached on success and failure alike, because exceptions are caught inside the task.
            IsLoading = false;
            IsApplying = false;
            return applied;
        }

        private void UpdateSubChannelState()
        {
            // Refreshes validation status for every channel of the object, whether or not the user
            // could edit it.
            foreach (var originalChannel in _originalChannels)
            {
                _channelsTestingStatusStorage.UpdateChannelValidationStatus(originalChannel.Id);
            }
        }

    }
}
