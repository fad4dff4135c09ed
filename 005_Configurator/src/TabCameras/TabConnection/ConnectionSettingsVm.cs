/*
 * Builds and coordinates the view models that make up a camera channel's connection tab. The main
 * channel settings view model is created once, in the constructor. The stream, sound, I/O, PTZ,
 * panoramic, washer and additional view models are built as a group and rebuilt whenever the basic
 * camera settings change and a model is selected. Events from the child view models are re-raised
 * through this class's own TestableSettingsChanged, TreeSettingsChanged, GeneralServerChanged and
 * SelectedVideoStreamFormatChanged events, so listeners subscribe only here. The tab's
 * ValidationResult is recomputed after each rebuild and whenever the main channel reports a
 * validation change.
 */
using System.Collections.Generic;
using Configurator.Common;
using Configurator.SettingsValidator;
using Configurator.TabCameras.CommonConfigLogic;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabConnection
{
    /// <summary>
    /// Exposes the child view models as notifying properties, so the view rebinds when a rebuild
    /// replaces one of them.
    /// </summary>
    internal class ConnectionSettingsVm : BaseViewModel, IValidationResultProvider
    {
        /// <summary>
        /// Every child view model created below receives this same instance, directly or, for the
        /// panoramic one, through its CameraFeaturesSettings.
        /// </summary>
        private readonly ChannelConnectionSettings _channelConnectionSettings;
        private readonly IChannelToServersBinding _channelToServersBinding;
        private readonly DeviceInfoProvider _deviceInfoProvider;
        private readonly ICamerasViewModelsFactory _camerasViewModelsFactory;

        /// <summary>
        /// Evaluated on each read against the current device type id, so it follows model changes
        /// without a stored flag.
        /// </summary>
        public bool ModelSupportsMotionDetection => 
            _deviceInfoProvider.MotionDetectionIsSupported(_channelConnectionSettings.ChannelGeneralSettings.DevTypeId);

        /// <summary>
        /// False both when StreamSettingsVm is null and when the stream view model reports no
        /// alternative stream support.
        /// </summary>
        public bool ModelSupportsAlternativeStream => StreamSettingsVm?.IsAlternativeStreamSupported == true;

        public StreamSettingsVm StreamSettingsVm
        {
            get { return NotifyPropertyGet(() => StreamSettingsVm); }
            set { NotifyPropertySet(() => StreamSettingsVm, value); }
        }

        public MainChannelSettingsVm MainChannelSettingsVm
        {
            get { return NotifyPropertyGet(() => MainChannelSettingsVm); }
            set { NotifyPropertySet(() => MainChannelSettingsVm, value); }
        }

        public SoundSettingsVm SoundSettingsVm
        {
            get { return NotifyPropertyGet(() => SoundSettingsVm); }
            set { NotifyPropertySet(() => SoundSettingsVm, value); }
        }

        public PanoramicSettingsVm PanoramicSettingsVm
        {
            get { return NotifyPropertyGet(() => PanoramicSettingsVm); }
            set { NotifyPropertySet(() => PanoramicSettingsVm, value); }
        }

        public IoSettingsVm IoSettingsVm
        {
            get { return NotifyPropertyGet(() => IoSettingsVm); }
            set { NotifyPropertySet(() => IoSettingsVm, value); }
        }

        public PtzSettingsVm PtzSettingsVm
        {
            get { return NotifyPropertyGet(() => PtzSettingsVm); }
            set { NotifyPropertySet(() => PtzSettingsVm, value); }
        }

        public WasherSettingsVm WasherSettingsVm
        {
            get { return NotifyPropertyGet(() => WasherSettingsVm); }
            set { NotifyPropertySet(() => WasherSettingsVm, value); }
        }

        public AdditionalSettingsVm AdditionalSettingsVm
        {
            get { return NotifyPropertyGet(() => AdditionalSettingsVm); }
            set { NotifyPropertySet(() => AdditionalSettingsVm, value); }
        }

        public bool IsConfiguratorFullVersion
        {
            get { return NotifyPropertyGet(() => IsConfiguratorFullVersion); }
            set { NotifyPropertySet(() => IsConfiguratorFullVersion, value); }
        }

        public ValidationResult ValidationResult
        {
            get { return NotifyPropertyGet(() => ValidationResult); }
            private set { NotifyPropertySet(() => ValidationResult, value); }
        }

        public event System.Action ValidationResultChanged;

        public event System.Action TestableSettingsChanged;

        public event System.Action TreeSettingsChanged;

        public event System.Action GeneralServerChanged;

        public event System.Action<Gardalor.Config.VideoStreamFormats> SelectedVideoStreamFormatChanged;

        public ConnectionSettingsVm(DeviceInfoProvider deviceInfoProvider,
            ChannelConnectionSettings channelConnectionSettings,
            IChannelToServersBinding channelToServersBinding,
            BasicCameraSettingsVm basicCameraSettingsVm,
            ICamerasViewModelsFactory camerasViewModelsFactory)
        {
            _channelConnectionSettings = channelConnectionSettings;
            _deviceInfoProvider = deviceInfoProvider;
            _channelToServersBinding = channelToServersBinding;
            _camerasViewModelsFactory = camerasViewModelsFactory;
            // Assigned before the Create calls because every factory call and constructor below is
            // passed BasicCameraSettingsVm.
            BasicCameraSettingsVm = basicCameraSettingsVm;

            // The main channel view model is created first and only once, and it is kept across
            // rebuilds. It is therefore already set when CreateAdditionalSettings ends by
            // computing the tab's validation state.
            CreateMainChannelSettingsVm();
            CreateAdditionalSettings();
        }

        public BasicCameraSettingsVm BasicCameraSettingsVm { get; }

        public void ValidateCurrentServerState()
        {
            MainChannelSettingsVm.ValidateCurrentServerState();
        }

        /// <summary>
        /// Collects results only from the main channel view model; the other child view models
        /// contribute nothing here.
        /// </summary>
        public List<ValidationResult> GetValidationResults()
        {
            var validationResults = new List<ValidationResult>();

            var mainValidations = MainChannelSettingsVm.GetValidationResults();
            validationResults.AddRange(mainValidations);

            return validationResults;
        }

        /// <summary>
        /// Called when the basic camera settings change. With no model selected it leaves the
        /// current child view models in place. Otherwise it detaches the handlers on the old ones
        /// and builds new ones for the new model.
        /// </summary>
        public void NotifyBasicCameraSettingsChanged()
        {
            if (!BasicCameraSettingsVm.ModelNotSelected)
            {
                UnsubscribeAdditionalSettings();
                CreateAdditionalSettings();
            }
        }

        /// <summary>
        /// The order of the Create calls fixes the order in which the properties are replaced and
        /// their change notifications raised. The validation check runs last, after every child
        /// view model is in place.
        /// </summary>
        private void CreateAdditionalSettings()
        {
            CreateStreamSettingsVm();
            CreateSoundSettingsVm();
            CreateIoSettingsVm();
            CreatePtzSettingsVm();
            CreatePanoramicSettingsVm();

            WasherSettingsVm = _camerasViewModelsFactory.CreateWasherSettingsVm(_deviceInfoProvider, _channelConnectionSettings, BasicCameraSettingsVm);
            AdditionalSettingsVm = new AdditionalSettingsVm(_channelConnectionSettings, BasicCameraSettingsVm);

            CheckTabValidationState();
        }

        /// <summary>
        /// Must run before CreateAdditionalSettings replaces the properties, because it reads the
        /// current instances. Detaching the same method groups that were attached stops the
        /// replaced stream, I/O, PTZ and panoramic view models from forwarding into this class's
        /// events. The sound view model is disposed instead.
        /// </summary>
        private void UnsubscribeAdditionalSettings()
        {
            StreamSettingsVm.TestableSettingsChanged -= RaiseTestableSettingsChanged;
            StreamSettingsVm.SelectedVideoStreamFormatChanged -= RaiseSelectedVideoStreamFormatChanged;
            IoSettingsVm.TestableSettingsChanged -= RaiseTestableSettingsChanged;
            PtzSettingsVm.SettingsChanged -= OnPtzIsActiveChanged;
            PanoramicSettingsVm.TestableSettingsChanged -= RaiseTestableSettingsChanged;
            SoundSettingsVm.Dispose();
        }

        private void CreateMainChannelSettingsVm()
        {
            MainChannelSettingsVm = _camerasViewModelsFactory.CreateMainChannelSettingsVm(_channelToServersBinding, _deviceInfoProvider, _channelConnectionSettings, BasicCameraSettingsVm);
            MainChannelSettingsVm.TestableSettingsChanged += RaiseTestableSettingsChanged;
            MainChannelSettingsVm.TreeSettingsChanged += RaiseTreeSettingsChanged;
            // A validation change in the main channel recomputes the whole tab's ValidationResult.
            MainChannelSettingsVm.ValidationResultChanged += CheckTabValidationState;
            MainChannelSettingsVm.GeneralServerChanged += RaiseGeneralServerChanged;
        }

        private void CreateStreamSettingsVm()
        {
            StreamSettingsVm = new StreamSettingsVm(_deviceInfoProvider, _channelConnectionSettings, BasicCameraSettingsVm);
            StreamSettingsVm.TestableSettingsChanged += RaiseTestableSettingsChanged;
            StreamSettingsVm.SelectedVideoStreamFormatChanged += RaiseSelectedVideoStreamFormatChanged;
        }

        private void CreateSoundSettingsVm()
        {
            SoundSettingsVm = _camerasViewModelsFactory.CreateSoundSettingsVm(_deviceInfoProvider, _channelConnectionSettings, BasicCameraSettingsVm);
            SoundSettingsVm.TestableSettingsChanged += RaiseTestableSettingsChanged;
            SoundSettingsVm.TreeSettingsChanged += RaiseTreeSettingsChanged;
        }

        private void CreatePtzSettingsVm()
        {
            PtzSettingsVm = _camerasViewModelsFactory.CreatePtzSettingsVm(_deviceInfoProvider, _channelConnectionSettings, BasicCameraSettingsVm);
            // PTZ changes arrive on a plain SettingsChanged event, which OnPtzIsActiveChanged fans
            // out to two of this class's events.
            PtzSettingsVm.SettingsChanged += OnPtzIsActiveChanged;
        }

        private void CreateIoSettingsVm()
        {
            IoSettingsVm = _camerasViewModelsFactory.CreateIoSettingsVm(_deviceInfoProvider, _channelConnectionSettings, BasicCameraSettingsVm);
            IoSettingsVm.TestableSettingsChanged += RaiseTestableSettingsChanged;
        }

        private void CreatePanoramicSettingsVm()
        {
            PanoramicSettingsVm = new PanoramicSettingsVm(_deviceInfoProvider, _channelConnectionSettings.CameraFeaturesSettings, BasicCameraSettingsVm);
            PanoramicSettingsVm.TestableSettingsChanged += RaiseTestableSettingsChanged;
        }

        /// <summary>
        /// Builds the message and status from this object through ValidationResultsHelper and
        /// stores them in ValidationResult, which notifies bindings. Only then does it raise
        /// ValidationResultChanged, so listeners read the new value.
        /// </summary>
        private void CheckTabValidationState()
        {
            var message = ValidationResultsHelper.GetValidationText(this);
            var status = ValidationResultsHelper.GetValidationStatus(this);
            ValidationResult = new ValidationResult(status, message);
            ValidationResultChanged?.Invoke();
        }

        /// <summary>
        /// Each Raise method forwards a child event unchanged. The null-conditional invoke makes
        /// the forward a no-op when nobody is subscribed.
        /// </summary>
        private void RaiseGeneralServerChanged()
        {
            GeneralServerChanged?.Invoke();
        }

        /// <summary>
        /// A single PTZ change raises TreeSettingsChanged first and then TestableSettingsChanged.
        /// </summary>
        private void OnPtzIsActiveChanged()
        {
            RaiseTreeSettingsChanged();
            RaiseTestableSettingsChanged();
        }

        private void RaiseTreeSettingsChanged()
        {
            TreeSettingsChanged?.Invoke();
        }

        private void RaiseTestableSettingsChanged()
        {
            TestableSettingsChanged?.Invoke();
        }

        private void RaiseSelectedVideoStreamFormatChanged(Gardalor.Config.VideoStreamFormats videoFormat)
        {
            SelectedVideoStreamFormatChanged?.Invoke(videoFormat);
        }
    }
}
