/*
 * Edits one channel's archive settings. Each editable property setter writes its value straight
 * into the shared IChannelArchiveSettings object and then asks ArchiveSettingsEditorValidationVm
 * to refresh the matching validator. The validator's change event is re-raised here as
 * ValidationResultChanged. The constructor creates the validation and SD-sync child view models
 * before it assigns the bound properties, because those assignments run the setters and reach both
 * children. Several rules are skipped when BasicCameraSettingsVm.IsGroupSettings is true. The
 * recording schedule dialog, the thinning view model and the storage-server button text are kept
 * in step through private handlers and NotifyAboutGeneralServerChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;
using Localization.Strings.Configurator;

namespace Configurator.TabCameras.TabArchive
{
    using ChannelSettingsEditor = Localization.Strings.Configurator.ChannelSettingsEditor;

    /// <summary>
    /// Validation results come entirely from the child ArchiveSettingsEditorValidationVm; this
    /// class only forwards its results and its change event.
    /// </summary>
    internal class ArchiveSettingsEditorVm : BaseViewModel, IValidationResultProvider
    {
        #region Привязываемые свойства

        /// <summary>
        /// Created once in the constructor and used by the setters of the editable archive
        /// properties, so it must exist before any of those setters runs.
        /// </summary>
        public ArchiveSettingsEditorValidationVm ArchiveSettingsEditorValidationVm
        {
            get => NotifyPropertyGet(() => ArchiveSettingsEditorValidationVm);
            private set => NotifyPropertySet(() => ArchiveSettingsEditorValidationVm, value);
        }

        public BasicCameraSettingsVm BasicCameraSettingsVm
        {
            get => NotifyPropertyGet(() => BasicCameraSettingsVm);
            set => NotifyPropertySet(() => BasicCameraSettingsVm, value);
        }

        /// <summary>
        /// Replaced with a new instance every time ArchiveStreamType is set, and null until the
        /// constructor assigns ArchiveStreamType.
        /// </summary>
        public ArchiveThinningSettingsVm ArchiveThinningSettingsVm
        {
            get => NotifyPropertyGet(() => ArchiveThinningSettingsVm);
            private set => NotifyPropertySet(() => ArchiveThinningSettingsVm, value);
        }

        public SdArchiveSyncParamsVm SdArchiveSyncParamsVm
        {
            get => NotifyPropertyGet(() => SdArchiveSyncParamsVm);
            set => NotifyPropertySet(() => SdArchiveSyncParamsVm, value);
        }

        public ICommand OpenRecordingScheduleCommand { get; }
        /// <summary>
        /// Read from the settings on each get; this property raises no change notification of its
        /// own.
        /// </summary>
        public bool IsArchivingStreamMjpeg => _channelArchiveSettings.IsArchivingStreamMjpeg();

        /// <summary>
        /// Управляем активностью архива из визора.
        /// </summary>
        public bool? UseMcArchive
        {
            get => NotifyPropertyGet(() => UseMcArchive);
            set
            {
                // Assigning the same value leaves settings and validators untouched. For example,
                // under the special recorder license UseMcArchive is set to false and then
                // UseMcArchiveEnabled = false sets it to false again, and that second call returns
                // here.
                if (UseMcArchive == value)
                {
                    return;
                }
                NotifyPropertySet(() => UseMcArchive, value);

                // Settings and the SD-sync view model are updated together, so
                // SdArchiveSyncParamsVm must already be assigned before the first value is set.
                _channelArchiveSettings.IsArchiveActive = value;
                SdArchiveSyncParamsVm.UseMcArchive = value;
                // For a single channel, turning the archive off also turns sound recording off; in
                // group mode the sound state is left as it is.
                if (value == false && !BasicCameraSettingsVm.IsGroupSettings)
                {
                    SoundRecIsActive = false;
                }

                ArchiveSettingsEditorValidationVm.UpdateValidators(_scheduleWasApplied);
            }
        }

        public bool UseMcArchiveEnabled
        {
            get => NotifyPropertyGet(() => UseMcArchiveEnabled);
            private set
            {
                NotifyPropertySet(() => UseMcArchiveEnabled, value);
                // Disabling forces the archive off; enabling leaves UseMcArchive unchanged.
                if (!UseMcArchiveEnabled)
                {
                    UseMcArchive = false;
                }
            }
        }

        /// <summary>
        /// Возможность менять поток в "дежурном" режиме
        /// </summary>
        public bool? AllowChangeArchiveStream
        {
            get => NotifyPropertyGet(() => AllowChangeArchiveStream);
            set
            {
                NotifyPropertySet(() => AllowChangeArchiveStream, value);
                _channelArchiveSettings.IsAllowingChangeArchiveStreamActive = AllowChangeArchiveStream;
                ArchiveSettingsEditorValidationVm.UpdateAllowChangeArchiveStreamValidator();
            }
        }

        public ChannelArchiveModes ChannelArchiveModes
        {
            get => NotifyPropertyGet(() => ChannelArchiveModes);
            set
            {
                NotifyPropertySet(() => ChannelArchiveModes, value);
                _channelArchiveSettings.ArchiveMode = ChannelArchiveModes;
                ArchiveSettingsEditorValidationVm.UpdateArchiveModeValidator(_scheduleWasApplied);
            }
        }
        
        public bool? ArchiveRecordingTempIsActive
        {
            get => NotifyPropertyGet(() => ArchiveRecordingTempIsActive);
            set
            {
                NotifyPropertySet(() => ArchiveRecordingTempIsActive, value);
                // The enable flag refreshes both its own validator and the temperature value
                // validator.
                _channelArchiveSettings.IsArcRecTempActive = ArchiveRecordingTempIsActive;
                ArchiveSettingsEditorValidationVm.UpdateArchiveRecordingTempIsActiveValidator();
                ArchiveSettingsEditorValidationVm.UpdateArchiveRecTempValidator();
            }
        }

        public int? ArchiveRecordingTemp
        {
            get => NotifyPropertyGet(() => ArchiveRecordingTemp);
            set
            {
                NotifyPropertySet(() => ArchiveRecordingTemp, value);
                _channelArchiveSettings.ArcRecTemp = ArchiveRecordingTemp;
                ArchiveSettingsEditorValidationVm.UpdateArchiveRecTempValidator();
            }
        }

        public int PreRecordingTimeSec
        {
            get => NotifyPropertyGet(() => PreRecordingTimeSec);
            set
            {
                NotifyPropertySet(() => PreRecordingTimeSec, value);
                _channelArchiveSettings.ArcPreMotionDetectorRecTime = PreRecordingTimeSec;
                // Both texts are rebuilt from the current pair of values, e.g. Pre = 5 formats
                // FormattedSecondStr with 5 and RecordingHelp with 5 and the current
                // PostRecordingTimeSec.
                PreRecordingTimeSecText = string.Format(ChannelSettingsEditor.FormattedSecondStr, PreRecordingTimeSec);
                RecordingHelpText = string.Format(ChannelSettingsEditor.RecordingHelp, PreRecordingTimeSec, PostRecordingTimeSec);
            }
        }

        public int PostRecordingTimeSec
        {
            get => NotifyPropertyGet(() => PostRecordingTimeSec);
            set
            {
                NotifyPropertySet(() => PostRecordingTimeSec, value);
                _channelArchiveSettings.ArcPostMotionDetectorRecTime = PostRecordingTimeSec;
                PostRecordingTimeSecText = string.Format(ChannelSettingsEditor.FormattedSecondStr, PostRecordingTimeSec);
                RecordingHelpText = string.Format(ChannelSettingsEditor.RecordingHelp, PreRecordingTimeSec, PostRecordingTimeSec);
            }
        }

        public string PreRecordingTimeSecText
        {
            get => NotifyPropertyGet(() => PreRecordingTimeSecText);
            set => NotifyPropertySet(() => PreRecordingTimeSecText, value);
        }

        public string RecordingHelpText
        {
            get => NotifyPropertyGet(() => RecordingHelpText);
            set => NotifyPropertySet(() => RecordingHelpText, value);
        }

        public string PostRecordingTimeSecText
        {
            get => NotifyPropertyGet(() => PostRecordingTimeSecText);
            set => NotifyPropertySet(() => PostRecordingTimeSecText, value);
        }

        public string StorageArchiveSettingText
        {
            get => NotifyPropertyGet(() => StorageArchiveSettingText);
            private set
            {
                NotifyPropertySet(() => StorageArchiveSettingText, value);
            }
        }

        public bool? SoundRecIsEnabled
        {
            get => NotifyPropertyGet(() => SoundRecIsEnabled);
            set => NotifyPropertySet(() => SoundRecIsEnabled, value);
        }

        public bool? SoundRecIsActive
        {
            get => NotifyPropertyGet(() => SoundRecIsActive);
            set
            {
                NotifyPropertySet(() => SoundRecIsActive, value);
                _channelArchiveSettings.IsSoundRecActive = SoundRecIsActive;
                ArchiveSettingsEditorValidationVm.UpdateArchiveSoundRecSettingsValidator();
            }
        }

        public bool CanConfigureArchive
        {
            get => NotifyPropertyGet(() => CanConfigureArchive);
            set => NotifyPropertySet(() => CanConfigureArchive, value);
        }

        public bool IsAvailableServerSideArchiveSettings
        {
            get => NotifyPropertyGet(() => IsAvailableServerSideArchiveSettings);
            set => NotifyPropertySet(() => IsAvailableServerSideArchiveSettings, value);
        }

        public StreamTypes? ArchiveStreamType
        {
            get => NotifyPropertyGet(() => ArchiveStreamType);
            set
            {
                NotifyPropertySet(() => ArchiveStreamType, value);
                _channelArchiveSettings.ArchiveStreamType = ArchiveStreamType;
                // For a single channel the Main stream forces AllowChangeArchiveStream to false
                // unless it is null. Assigning it runs its setter, so the settings and the
                // validator follow.
                if (ArchiveStreamType == StreamTypes.Main && !BasicCameraSettingsVm.IsGroupSettings)
                {
                    if (AllowChangeArchiveStream != null)
                    {
                        AllowChangeArchiveStream = false;
                    }
                }
                // Rebuilt after the new stream type is stored in the settings, passing the same
                // thinning settings object and DisabledFeaturesInfo; the previous instance is
                // dropped.
                ArchiveThinningSettingsVm = new ArchiveThinningSettingsVm(_channelArchiveSettings.ThinningSettings, DisabledFeaturesInfo);
                ArchiveSettingsEditorValidationVm.UpdateArchiveStreamTypeSettingsValidator();
                ArchiveSettingsEditorValidationVm.UpdateAllowChangeArchiveStreamValidator();
            }
        }

        public RelayCommand ConfigureArchiveCommand => new RelayCommand(OnConfigureArchiveExecuted);

        public DisabledFeaturesInfo DisabledFeaturesInfo { get; }

        #endregion


        #region Конструктор и внутренняя кухня

        /// <summary>
        /// Order matters: the validation view model and SdArchiveSyncParamsVm are created before
        /// UseMcArchive is first assigned, and ArchiveStreamType is assigned near the end, so
        /// ArchiveThinningSettingsVm stays null until then.
        /// </summary>
        public ArchiveSettingsEditorVm(
            IChannelArchiveSettings channelArchiveSettings,
            IDeviceInfoProvider deviceInfoProvider,
            DisabledFeaturesInfo disabledFeaturesInfo,
            BasicCameraSettingsVm basicCameraSettingsVm,
            IWindowPresenter windowPresenter,
            IUserInteractiveService userInteractiveService,
            IChannelServerProvider channelServerProvider)
        {
            _windowPresenter = windowPresenter;
            _userInteractiveService = userInteractiveService;
            DisabledFeaturesInfo = disabledFeaturesInfo;
            _channelArchiveSettings = channelArchiveSettings;
            BasicCameraSettingsVm = basicCameraSettingsVm;
            _channelServerProvider = channelServerProvider;
            // Only the out flag is used here and the returned server is ignored;
            // CanConfigureArchive mirrors that flag.
            _channelServerProvider.GetServerByChannelId(channelArchiveSettings.ChannelGeneralSettings.Id, out bool isStream2ServerMatched);
            CanConfigureArchive = isStream2ServerMatched;
            ArchiveSettingsEditorValidationVm = new ArchiveSettingsEditorValidationVm(
                channelArchiveSettings,
                BasicCameraSettingsVm,
                _channelServerProvider);
            ArchiveSettingsEditorValidationVm.ValidationResultChanged += () => ValidationResultChanged?.Invoke();

            SdArchiveSyncParamsVm = new SdArchiveSyncParamsVm(deviceInfoProvider, _channelArchiveSettings, BasicCameraSettingsVm, _userInteractiveService);
            UseMcArchive = _channelArchiveSettings.IsArchiveActive;
            AllowChangeArchiveStream = _channelArchiveSettings.IsAllowingChangeArchiveStreamActive;
            ChannelArchiveModes = _channelArchiveSettings.ArchiveMode;
            ArchiveRecordingTempIsActive = _channelArchiveSettings.IsArcRecTempActive;
            ArchiveRecordingTemp = _channelArchiveSettings.ArcRecTemp;
            // One schedule view model is created and reused for every opening of the dialog, with
            // its OK and Cancel handlers subscribed once.
            _recordingScheduleVm = new RecordingScheduleVm(ChannelSettingsEditor.RecordBySheduleWndTitle);
            _recordingScheduleVm.SuccesfullyOk += OnScheduleApplied;
            _recordingScheduleVm.SuccesfullyCancel += OnScheduleCanceled;

            OpenRecordingScheduleCommand = new RelayCommand(OpenRecordingSchedule);

            // In group mode the pre/post recording times and their texts are not filled in.
            if (!BasicCameraSettingsVm.IsGroupSettings)
            {
                PreRecordingTimeSec = _channelArchiveSettings.ArcPreMotionDetectorRecTime;
                PostRecordingTimeSec = _channelArchiveSettings.ArcPostMotionDetectorRecTime;
            }
            
            SoundRecIsActive = _channelArchiveSettings.IsSoundRecActive;
            SoundRecIsEnabled = _channelArchiveSettings.IsSoundRecEnabled;
            // The special recorder license forces the archive off and locks the checkbox.
            // Otherwise the checkbox stays enabled with the value loaded above.
            if (_channelArchiveSettings.ChannelGeneralSettings.IsSpecialRecorderLicenseActive)
            {
                UseMcArchive = false;
                UseMcArchiveEnabled = false;
            }
            else
            {
                UseMcArchiveEnabled = true;
            }

            ArchiveStreamType = _channelArchiveSettings.ArchiveStreamType;
            // Here null counts as inactive. The setter writes false back into the settings and
            // refreshes the sound validator.
            if (channelArchiveSettings.IsArchiveActive != true && !BasicCameraSettingsVm.IsGroupSettings)
            {
                SoundRecIsActive = false;
            }

            // Fills the storage-server button text for the current server.
            NotifyAboutGeneralServerChanged();
        }

        public event Action ValidationResultChanged;

        /// <summary>
        /// Returns a new list holding a copy of the child's results.
        /// </summary>
        public List<ValidationResult> GetValidationResults()
        {
            var validationResults = new List<ValidationResult>();
            var archiveSettingsEditorValidationResults = ArchiveSettingsEditorValidationVm.GetValidationResults();

            validationResults.AddRange(archiveSettingsEditorValidationResults);

            return validationResults;
        }

        /// <summary>
        /// Refreshes the thinning validator first, then returns false when there is no thinning
        /// view model or when it reports incorrect settings.
        /// </summary>
        public bool AreSettingsCorrect()
        {
            ArchiveSettingsEditorValidationVm.UpdateThinningValidator();

            return ArchiveThinningSettingsVm?.IsThinningSettingsCorrect() == true;
        }

        /// <summary>
        /// The private flag is only ever set to true, here, so once a schedule change is reported
        /// the mode and archive validators are refreshed with true from then on.
        /// </summary>
        public void OnScheduleChanged()
        {
            _scheduleWasApplied = true;
            ArchiveSettingsEditorValidationVm.UpdateArchiveModeValidator(_scheduleWasApplied);
        }

        public void NotifyAboutGeneralServerChanged()
        {
            var currentServerConfig = GetGeneralServer();
            IsAvailableServerSideArchiveSettings = currentServerConfig != null;
            // With a server whose Name is "A" the button reads StorageArchiveParamsBtn formatted
            // with "A"; with no server it reads EmptyStorageArchiveParamsBtn.
            StorageArchiveSettingText = IsAvailableServerSideArchiveSettings
                ? string.Format(ChannelSettingsEditor.StorageArchiveParamsBtn, currentServerConfig.Name)
                : ChannelSettingsEditor.EmptyStorageArchiveParamsBtn;

            ArchiveSettingsEditorValidationVm.UpdateServerArchiveSettingsAvailabilityValidator();
        }

        public event Action<Guid> ConfigureArchiveEcxecuted;

        private void OnConfigureArchiveExecuted(object obj)
        {
            // Returns without raising the event when the service reports that server settings
            // cannot be opened.
            if (!_userInteractiveService.CanOpenServerSettingsWithoutSavingFullConfig()) return;
            var server = GetGeneralServer();

            // The event carries the Id of the channel's general server.
            ConfigureArchiveEcxecuted?.Invoke(server.Id);
        }

        private ISecServerProvider GetGeneralServer()
        {
            var channelId = _channelArchiveSettings.ChannelGeneralSettings.Id;

            // The match flag is discarded here; callers only need the server.
            return _channelServerProvider.GetServerByChannelId(channelId, out bool isStream2ServerMatched);
        }

        private void OpenRecordingSchedule(object obj)
        {
            // Reloaded on each opening, so the dialog starts from the stored intervals even after
            // an earlier cancel.
            _recordingScheduleVm.InitialWeekIntervals = _channelArchiveSettings.ArchiveSheduleWeekIntervals;

            var windowPresenterOptions = new WindowPresenterOptions(modal: true);
            // Modal OK/Cancel dialog; the outcome arrives through the SuccesfullyOk and
            // SuccesfullyCancel handlers.
            _windowPresenter.ShowOkCancel(_recordingScheduleVm, windowPresenterOptions);
        }

        private void OnScheduleApplied()
        {
            // OK stores the chosen intervals, then reuses the cancel handler to dispose the view.
            _channelArchiveSettings.ArchiveSheduleWeekIntervals = _recordingScheduleVm.ResultSheduleWeekIntervals;
            OnScheduleCanceled();
        }
        private void OnScheduleCanceled()
        {
            // Runs on both OK and Cancel paths.
            _recordingScheduleVm.RecordingScheduleView.Dispose();
        }

        private bool _scheduleWasApplied;
        private readonly RecordingScheduleVm _recordingScheduleVm;
        private readonly IChannelArchiveSettings _channelArchiveSettings;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IChannelServerProvider _channelServerProvider;

        #endregion
    }
}
