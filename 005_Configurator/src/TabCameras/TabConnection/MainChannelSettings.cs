/*
 * Implements the connection tab for one camera channel. The view's code-behind opens the camera's
 * address in a browser. The view model copies login, password, IP and IP family into one shared
 * ChannelConnectionSettings object. Each setter writes through to that object, reruns the matching
 * check on MainChannelSettingsValidationVm, and raises TestableSettingsChanged so listeners know
 * the connection can be retested. The constructor wires up child view models for brand/model
 * selection and server binding, and their change events are passed on as this view model's own
 * events. GetValidationResults gathers their current results, and a command shows a port setup
 * window once port availability has been checked behind a wait dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gardalor;
using Gardalor.GUI;
using Configurator.CamDiscovery.DiscoveryProcessing;
using Configurator.Common;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Configurator.TabCameras.NetworkPortsSetup.ViewModel;
using GUISDK.GuiEngine;
using GUISDK.Helpers;
using GUISDK.Validators;
using JetBrains.Annotations;
using Localization.Strings.GUI;
using ValidationResult = GUISDK.Validators.ValidationResult;

namespace Configurator.TabCameras.TabConnection
{
    public partial class MainChannelSettings
    {
        /// <summary>
        /// Set to null whenever the DataContext changes to anything that is not a
        /// MainChannelSettingsVm, and the browser handler then does nothing.
        /// </summary>
        [CanBeNull]
        private MainChannelSettingsVm _mainChannelSettingsVm;

        public MainChannelSettings()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            _mainChannelSettingsVm = args.NewValue as MainChannelSettingsVm;
        }

        /// <summary>
        /// Builds an http URL from the channel's IP and tries Internet Explorer first; if starting
        /// it throws, the bare address is passed to Process.Start instead. Both failures are only
        /// logged, so a click never throws out of this handler. An IP that does not form an
        /// absolute URI does nothing at all.
        /// </summary>
        private void TryOpenCameraInBrowser(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_mainChannelSettingsVm == null)
                return;

            var connectionSettings = _mainChannelSettingsVm.ChannelConnectionSettings;
            if (!Uri.TryCreate($"http://{connectionSettings.Ip}", UriKind.Absolute, out var cameraUri))
                return;
            string cameraAddress = cameraUri.AbsoluteUri;

            try
            {
                Process.Start("iexplore.exe", cameraAddress);
            }
            catch (Exception e)
            {
                Log.ErrorException(e);

                try
                {
                    Process.Start(cameraAddress);
                }
                catch (Exception exc)
                {
                    Log.ErrorException(exc);
                }
            }
        }
    }

    /// <summary>
    /// Dispose detaches from the validation view model and the brand/model selector, and disposes
    /// the validation view model.
    /// </summary>
    internal class MainChannelSettingsVm : BaseViewModel, IDisposable, IValidationResultProvider
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowPresenter _windowPresenter;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly INetworkPortAvailabilityCheckerFactory _networkPortAvailabilityCheckerFactory;
        private readonly INetworkPortsDescriptionsProvider _networkPortsDescriptionsProvider;

        /// <summary>
        /// Positions in IpTypesList, where index 0 is "IPv4" and index 1 is "IPv6";
        /// SelectedIpTypeIndex maps them onto ChannelConnectionSettings.IsIpv6Active.
        /// </summary>
        private const int Ipv4Index = 0;
        private const int Ipv6Index = 1;

        public event Action ValidationResultChanged;
        public event EventHandler PortsDescriptionsChanged;

        public event Action TreeSettingsChanged;
        public event Action TestableSettingsChanged;
        public event Action GeneralServerChanged;

        public string Login
        {
            get => NotifyPropertyGet(() => Login);
            set
            {
                NotifyPropertySet(() => Login, value);
                // The value reaches the shared settings object before the validation below is
                // rerun.
                ChannelConnectionSettings.Login = value;
                RaiseTestableSettingsChanged();

                MainChannelSettingsValidationVm.UpdateLoginValidation();
            }
        }

        public string Ip
        {
            get => NotifyPropertyGet(() => Ip);
            set
            {
                NotifyPropertySet(() => Ip, value);
                // OnIpChanged stores the value and may switch SelectedIpTypeIndex; IP validation
                // runs only after that.
                OnIpChanged(value);

                MainChannelSettingsValidationVm.UpdateIpValidation();
            }
        }

        public string Password
        {
            get => NotifyPropertyGet(() => Password);
            set
            {
                NotifyPropertySet(() => Password, value);
                ChannelConnectionSettings.Password = value;
                MainChannelSettingsValidationVm.UpdatePasswordValidation();
                RaiseTestableSettingsChanged();
            }
        }

        public ObservableCollection<string> IpTypesList
        {
            get => NotifyPropertyGet(() => IpTypesList);
            set => NotifyPropertySet(() => IpTypesList, value);
        }

        public bool SetupNetworkPortsIsEnabled
        {
            get => NotifyPropertyGet(() => SetupNetworkPortsIsEnabled);
            set => NotifyPropertySet(() => SetupNetworkPortsIsEnabled, value);
        }

        public int SelectedIpTypeIndex
        {
            get => NotifyPropertyGet(() => SelectedIpTypeIndex);
            set
            {
                NotifyPropertySet(() => SelectedIpTypeIndex, value);
                // Any index other than 1 counts as IPv4.
                ChannelConnectionSettings.IsIpv6Active = value == Ipv6Index;
                RaiseTestableSettingsChanged();
            }
        }

        public MainChannelSettingsValidationVm MainChannelSettingsValidationVm
        {
            get => NotifyPropertyGet(() => MainChannelSettingsValidationVm);
            private set => NotifyPropertySet(() => MainChannelSettingsValidationVm, value);
        }

        public BrandAndModelSelectorVm BrandAndModelSelectorVm
        {
            get => NotifyPropertyGet(() => BrandAndModelSelectorVm);
            private set => NotifyPropertySet(() => BrandAndModelSelectorVm, value);
        }
        public ServersBindingSelectorVm ServersBindingSelectorVm
        {
            get => NotifyPropertyGet(() => ServersBindingSelectorVm);
            private set => NotifyPropertySet(() => ServersBindingSelectorVm, value);
        }

        /// <summary>
        /// BrandAndModelSelectorVm is only created for non-group settings, so for group settings
        /// this getter dereferences null.
        /// </summary>
        public Guid DevTypeId => BrandAndModelSelectorVm.DevTypeId;

        public ChannelConnectionSettings ChannelConnectionSettings { get; }
        public BasicCameraSettingsVm BasicCameraSettingsVm { get; set; }

        public ICommand OpenExternalPortSettingsCommand { get; }

        public MainChannelSettingsVm(IDeviceInfoProvider deviceInfoProvider, ChannelConnectionSettings channelConnectionSettings,
            INetworkPortAvailabilityCheckerFactory networkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider networkPortsDescriptionsProvider, IChannelToServersBinding channelToServersBinding,
            IAllDevicesInfo allDevicesInfo, IChannelServerProvider channelServerProvider, IWindowPresenter windowPresenter,
            BasicCameraSettingsVm basicCameraSettingsVm, IUserInteractiveService userInteractiveService)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _windowPresenter = windowPresenter;
            _userInteractiveService = userInteractiveService;
            ChannelConnectionSettings = channelConnectionSettings;
            // Captured first because assigning Ip below runs OnIpChanged, which overwrites
            // SelectedIpTypeIndex and thus IsIpv6Active; the constructor restores this stored
            // choice at its end. For example, an IPv4-looking address saved with IsIpv6Active true
            // keeps IPv6 selected.
            bool storedIsIpv6Active = channelConnectionSettings.IsIpv6Active;
            BasicCameraSettingsVm = basicCameraSettingsVm;
            BasicCameraSettingsVm.BasicCameraSettingsChanged += NotifyBasicCameraSettingsChanged;

            // Must exist before Login, Password or Ip are assigned, because their setters call its
            // Update methods.
            MainChannelSettingsValidationVm = new MainChannelSettingsValidationVm(channelConnectionSettings,
                BasicCameraSettingsVm);

            MainChannelSettingsValidationVm.ValidationResultChanged +=
                MainChannelSettingsValidationVmOnValidationResultChanged;

            _networkPortAvailabilityCheckerFactory = networkPortAvailabilityCheckerFactory;
            _networkPortsDescriptionsProvider = networkPortsDescriptionsProvider;

            // Group settings get no brand/model selector, no port evaluation and no IP assignment;
            // only server binding, credentials and IP family are set up.
            if (!BasicCameraSettingsVm.IsGroupSettings)
            {
                BrandAndModelSelectorVm = new BrandAndModelSelectorVm(deviceInfoProvider, channelConnectionSettings,
                    allDevicesInfo, windowPresenter, BasicCameraSettingsVm);

                BrandAndModelSelectorVm.TestableSettingsChanged += RaiseTestableSettingsChanged;
                BrandAndModelSelectorVm.ValidationResultChanged += RaiseValidationResultChanged;

                // Port setup stays off until a model is chosen; otherwise FillExternalNetworkPorts
                // decides.
                if(BasicCameraSettingsVm.ModelNotSelected)
                {
                    SetupNetworkPortsIsEnabled = false;
                }
                else
                {
                    FillExternalNetworkPorts(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);
                }

                Ip = ChannelConnectionSettings.Ip;
            }
            var id = channelConnectionSettings.ChannelGeneralSettings.Id;
            ServersBindingSelectorVm = new ServersBindingSelectorVm(id, channelToServersBinding, channelServerProvider, BasicCameraSettingsVm);

            ServersBindingSelectorVm.ValidationResultChanged += RaiseValidationResultChanged;
            ServersBindingSelectorVm.GeneralServerChanged += RaiseGeneralServerChanged;

            // Passing the stored values back through the setters runs their validation and writes
            // them to the settings object unchanged.
            Login = ChannelConnectionSettings.Login;
            Password = ChannelConnectionSettings.Password;
            IpTypesList = new ObservableCollection<string>() { "IPv4", "IPv6" };
            SelectedIpTypeIndex = storedIsIpv6Active ? Ipv6Index : Ipv4Index;

            PortsDescriptionsChanged?.Invoke(this, EventArgs.Empty);

            OpenExternalPortSettingsCommand = new RelayCommand(OpenExternalPortSettings);
        }

        public void Dispose()
        {
            if (BrandAndModelSelectorVm != null)
            {
                BrandAndModelSelectorVm.TestableSettingsChanged -= RaiseTestableSettingsChanged;
                BrandAndModelSelectorVm.Validator.ValidationResultChanged -= RaiseValidationResultChanged;
            }
            MainChannelSettingsValidationVm.ValidationResultChanged -=
                MainChannelSettingsValidationVmOnValidationResultChanged;

            MainChannelSettingsValidationVm.Dispose();
        }

        public void ValidateCurrentServerState()
        {
            ServersBindingSelectorVm.ValidateCurrentServerState();
        }

        /// <summary>
        /// Adds only results that are currently set: the IP result, the general server result and,
        /// when a brand/model selector exists, all of its validator's results. The list is empty
        /// when none apply.
        /// </summary>
        public List<ValidationResult> GetValidationResults()
        {
            var results = new List<ValidationResult>();

            if (MainChannelSettingsValidationVm.IpValidationResult != null)
                results.Add(MainChannelSettingsValidationVm.IpValidationResult);
            if (ServersBindingSelectorVm.GeneralServerValidationResult != null)
                results.Add(ServersBindingSelectorVm.GeneralServerValidationResult);
            if (BrandAndModelSelectorVm != null)
            {
                var modelValidationResult = BrandAndModelSelectorVm.Validator.GetValidationResults();
                results.AddRange(modelValidationResult);
            }

            return results;
        }
        /// <summary>
        /// Re-reads values from the shared settings after the basic camera settings change. With no
        /// model selected, it disables port setup and returns before the IP and ports are
        /// refreshed. For group settings only the login is refreshed.
        /// </summary>
        public void NotifyBasicCameraSettingsChanged()
        {
            Login = ChannelConnectionSettings.Login;

            if(BasicCameraSettingsVm.ModelNotSelected)
            {
                SetupNetworkPortsIsEnabled = false;
                return;
            }

            if (!BasicCameraSettingsVm.IsGroupSettings)
            {
                Ip = ChannelConnectionSettings.Ip;
                FillExternalNetworkPorts(ChannelConnectionSettings.ChannelGeneralSettings.DevTypeId);
            }
        }

        private void MainChannelSettingsValidationVmOnValidationResultChanged()
        {
            ValidationResultChanged?.Invoke();
        }

        /// <summary>
        /// Passes child validation changes on as this view model's own event, so one subscriber
        /// sees changes from the validation view model, the brand/model selector and the server
        /// binding selector.
        /// </summary>
        private void RaiseValidationResultChanged()
        {
            ValidationResultChanged?.Invoke();
        }

        private void RaiseGeneralServerChanged()
        {
            GeneralServerChanged?.Invoke();
        }

        private void RaiseTestableSettingsChanged()
        {
            TestableSettingsChanged?.Invoke();
        }

        private void OnIpChanged(string value)
        {
            try
            {
                var ipNormalized = Regex.Replace(value.Trim(), @"^(\w+://)", string.Empty);
                bool isIpv6 = IPAddressHelper.IsIpv6Address(ipNormalized);
                // Typing an address overrides a manual IP family choice, since this goes through
                // the SelectedIpTypeIndex setter, which also writes IsIpv6Active and raises
                // TestableSettingsChanged.
                SelectedIpTypeIndex = isIpv6 ? Ipv6Index : Ipv4Index;
                ChannelConnectionSettings.Ip = value;

                RaiseTestableSettingsChanged();
                TreeSettingsChanged?.Invoke();
            }
            catch (Exception exception)
            {
                // A null value makes Trim throw, so ChannelConnectionSettings.Ip keeps its old
                // value and no change events are raised.
                Log.ErrorException(exception, "Error occured while parsing ip");
            }
        }

        /// <summary>
        /// Stores the model's external ports on the settings and decides whether port setup is
        /// offered. It ends enabled only when IsPersee and IsGroupSettings are both false and at
        /// least one external port exists. For example, a single camera with two ports ends
        /// enabled, while one with zero ports is switched back off.
        /// </summary>
        private void FillExternalNetworkPorts(Guid devTypeId)
        {
            var externalPorts = _deviceInfoProvider.GetExternalNetworkPorts(devTypeId, ChannelConnectionSettings);

            ChannelConnectionSettings.ExternalNetworkPorts = _deviceInfoProvider
                .GetExternalNetworkPorts(devTypeId, ChannelConnectionSettings);

            if (!BasicCameraSettingsVm.IsPersee)
            {
                SetupNetworkPortsIsEnabled = !BasicCameraSettingsVm.IsGroupSettings;
                if (BasicCameraSettingsVm.IsGroupSettings)
                    return;

                if (externalPorts.Count == 0)
                {
                    SetupNetworkPortsIsEnabled = false;
                    return;
                }
            }
            else
            {
                SetupNetworkPortsIsEnabled = false;
            }
        }

        /// <summary>
        /// Shows the port setup window for the secondary channel. The type test fails only when
        /// ChannelConnectionSettings is null, and then it throws; as the method is async void,
        /// there is no task to observe that exception.
        /// </summary>
        private async void OpenExternalPortSettings(object obj)
        {
            if (!(ChannelConnectionSettings is ChannelConnectionSettings channelWithSecChannel))
            {
                throw new GardalorException("expected ChannelConnectionSettings");
            }

            var secChannel = channelWithSecChannel.SecChannel;
            var networkPortAvailabilityChecker = _networkPortAvailabilityCheckerFactory.Create(secChannel);

            var networkPortsDescriptions = _networkPortsDescriptionsProvider.GetPortsDescriptions(secChannel, false);
            
            var networkPortsSetupViewModel = new NetworkPortsSetupViewModel(ChannelConnectionSettings,
                networkPortAvailabilityChecker, networkPortsDescriptions, _userInteractiveService);

            // The wait dialog stays up while port availability is checked asynchronously and
            // closes before the setup window appears; that window opens non-modal, with no bottom
            // buttons and without saving its placement.
            var waitDialog = new WaitDialogWithoutAction();
            waitDialog.ShowAndRun(1,
                SetupNetworkPorts.CheckPortsAvailibility, true, "");

            await networkPortsSetupViewModel.CheckPortsCollectionAvailabilityAsync();

            waitDialog.Close();

            var windowOptions = new WindowPresenterOptions(modal: false, bottomButtons: WindowBottomButtons.None, saveWindowPlacement: false);
            _windowPresenter.ShowOkCancel(networkPortsSetupViewModel, windowOptions);
        }
    }
}
