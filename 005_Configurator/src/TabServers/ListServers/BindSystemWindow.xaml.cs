/*
 * Dialog for choosing another server address and attaching that system to the connected one. A 100
 * ms timer keeps IsCorrectServerUrl in step with the entered address and rejects empty input as
 * well as the connected server's own host and port. TryBindSystem stores the address and hands
 * AttachSystemAction to the shared restart helper. That action hides the window, checks product
 * type and configuration protocol version with a server info request, and then attaches through
 * the config provider, which calls GetAttachedCredentials for the target's login. A rejection
 * shows a message, brings the window back and throws MeaninglessException to end the operation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Timers;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Gardalor.ClientServer;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Util;
using Configurator.Common;
using GUISDK.Helpers;
using GUISDK.GuiEngine;
using System.Windows.Controls;
using Localization;
using Strings = Localization.Strings;

namespace Configurator.TabServers.ListServers
{
    public partial class BindSystemWindow : Window, IWpfWindow
    {
        /// <summary>
        /// The two commands and the validity flag are dependency properties so the window's XAML
        /// can bind to them; the CLR wrappers below only call GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty TryBindSystemCommandProperty =
            DependencyProperty.Register("TryBindSystemCommand", typeof(ICommand), typeof(BindSystemWindow),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof (ICommand), typeof (BindSystemWindow),
                new PropertyMetadata(null));

        /// <summary>
        /// Starts false, so the address counts as invalid until the first timer tick has checked
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsCorrectServerUrlProperty =
            DependencyProperty.Register("IsCorrectServerUrl", typeof (bool), typeof (BindSystemWindow),
                new PropertyMetadata(false));

        public ICommand TryBindSystemCommand
        {
            get { return (ICommand)GetValue(TryBindSystemCommandProperty); }
            set { SetValue(TryBindSystemCommandProperty, value); }
        }

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { SetValue(CancelCommandProperty, value); }
        }

        public bool IsCorrectServerUrl
        {
            get { return (bool)GetValue(IsCorrectServerUrlProperty); }
            set { SetValue(IsCorrectServerUrlProperty, value); }
        }

        private readonly IUserCredentials _credentials;
        private readonly bool _needRestartAnyWay;
        private readonly AdvancedConfigProvider _connectedConfigProvider;
        /// <summary>
        /// Set by TryBindSystem just before the attach starts; AttachSystemAction and
        /// GetAttachedCredentials read this field later instead of the control.
        /// </summary>
        private string _attachedServerUrl;
        private readonly CommonConfig _currentConfig;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handler
        /// marshals its work to the UI thread.
        /// </summary>
        private readonly Timer _timerServerFinder = new Timer();
        private readonly IAuthenticationService _authenticationService;
        private readonly IUserInteractiveService _userInteractiveService;
        private readonly IWaitDialog _waitDialog;
        private readonly ConfiguratorServerInfo _configuratorServerInfo;
        private readonly IConfiguratorSwitch _configuratorSwitch;

        internal BindSystemWindow(AdvancedConfigProvider connectedConfigProvider, bool needRestartAnyWay,
                CommonConfig currentConfig, AuthHistoryController authHistoryController,
                IAuthenticationService authenticationService, IUserInteractiveService userInteractiveService,
                IWaitDialog waitDialog, ConfiguratorServerInfo configuratorServerInfo,
                IConfiguratorSwitch configuratorSwitch)
        {
            InitializeComponent();
            _currentConfig = currentConfig;
            _authenticationService = authenticationService;
            _userInteractiveService = userInteractiveService;
            _waitDialog = waitDialog;
            _configuratorServerInfo = configuratorServerInfo;
            _configuratorSwitch = configuratorSwitch;

            Stopwatch stopwatch = Stopwatch.StartNew();
            _connectedConfigProvider = connectedConfigProvider;
            _needRestartAnyWay = needRestartAnyWay;
            // These credentials identify the connected server, so that address cannot be attached
            // to itself, and they are reused for the reconnect on cancel.
            _credentials = configuratorServerInfo.Credentials;

            List<string> serverUrls = currentConfig.Servers.Select(secServer => secServer.GetServerUrl()).ToList();

            ServerInfoView.Initialize(authHistoryController, serverUrls);
            ServerInfoView.SetFirstAutoSearchElem();

            TryBindSystemCommand = new RelayCommand(TryBindSystem);
            CancelCommand = new RelayCommand(CloseWindow);

            // Polls every 100 ms; the Closed handler is the only place that stops and disposes the
            // timer.
            _timerServerFinder.Interval = 100;
            _timerServerFinder.Elapsed += CheckIsCorrectServerUrl;
            _timerServerFinder.Start();

            Closed += OnClosed;

            stopwatch.Stop();
            ConfigProviderUtils.MergeActionLogger.LogInfo(
                    $"OPEN BindSystemWindow; time = {stopwatch.ElapsedMilliseconds} ");
        }

        public bool TryAuthorize(Credentials credentials)
        {
            return true;
        }

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            // Ends the polling of a closed window, then clears the owner's effect and enables the
            // owner again, which requires that the window was shown with an Owner.
            _timerServerFinder.Stop();
            _timerServerFinder.Elapsed -= CheckIsCorrectServerUrl;
            _timerServerFinder.Dispose();
            Owner.Effect = null;
            Owner.IsEnabled = true;
        }

        private async void CloseWindow(object o)
        {
            // With no pending restart, cancelling closes the dialog with DialogResult false.
            // Otherwise the user is told that a restart is needed, the configurator reconnects
            // with the existing credentials, and only then does the dialog close with true.
            if (!_needRestartAnyWay)
            {
                DialogResult = false;
                return;
            }

            _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.NeedRestartConfByChangeIp);
            await _configuratorSwitch.ReConnectAsync(_credentials, false);
            DialogResult = true;
        }

        private void CheckIsCorrectServerUrl(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            Invoking.InvokeIfRequired(() =>
            {
                ServerInfoView.SetFirstAutoSearchElem();

                try
                {
                    string enteredServerUrl = ServerInfoView.ServerUrl;
                    bool isAttachedSystemThemSelves = IsCurrentServerUrl(enteredServerUrl);
                    IsCorrectServerUrl = !isAttachedSystemThemSelves && !string.IsNullOrEmpty(enteredServerUrl);
                }
                catch (Exception e)
                {
                    IsCorrectServerUrl = false;
                    Log.Exception(e, "error while check IsCorrectServerUrl");
                }
            });
        }

        /// <summary>
        /// Whether the entered address is the connected server's own (host and port).
        /// </summary>
        private bool IsCurrentServerUrl(string serverUrl)
        {
            // Host names are compared ignoring case; Credentials.DefaultPort is passed as the
            // fallback for the port parse.
            return string.Equals(serverUrl.GetHostFromUrl(), _credentials.ServerIp, StringComparison.OrdinalIgnoreCase)
                   && serverUrl.GetPortFromUrl(Credentials.DefaultPort) == _credentials.ServerPort;
        }

        private AuthInfo GetAttachedCredentials()
        {
            Credentials attachedCredentials = null;
            // The prefix is removed only for the dialog title; the full URL is still the address
            // to authenticate against.
            string serverName = _attachedServerUrl.Replace("http://", string.Empty);
            var authParametrs = new AuthenticationWindowParameters(
                    string.Format(Strings.Configurator.ConfigStorage.AuthFor, serverName), _attachedServerUrl,
                    false, false);

            bool successAuth = false;
            // Authenticate opens a dialog owned by this window, so it runs on the UI thread, and
            // it fills attachedCredentials through the ref argument.
            Invoking.InvokeIfRequired(() => successAuth = _authenticationService.Authenticate(this, authParametrs,
                    ref attachedCredentials));

            // A false result throws MeaninglessException, which ends the attach instead of
            // returning null credentials.
            if (!successAuth)
                throw new MeaninglessException();

            return attachedCredentials.ConvertToAuthInfo();
        }

        private async void TryBindSystem(object sender)
        {
            // Captured before the helper runs because the attach action and the credentials
            // callback read the field rather than the control.
            _attachedServerUrl = ServerInfoView.ServerUrl;
            await ServersOperationHelper.DoActionAndRestartConfiguratorAfterSuccessAsync(AttachSystemAction, Guid.Empty,
                    _userInteractiveService, _waitDialog, _configuratorServerInfo, _configuratorSwitch);
            Owner.Effect = null;
        }

        private void AttachSystemAction()
        {
            // The window is hidden rather than closed, so it can be shown again if the target is
            // rejected below.
            Invoking.InvokeIfRequired(HideWindow);

            _waitDialog.PrepareForLongOperations(8, MultiServersOperationsStrings.AttachingSystem(_attachedServerUrl));
            _waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

            Stopwatch stopwatch = Stopwatch.StartNew();
            ProductTypeComparationResult canAttach;
            var productTypeInfo = new ProductTypeInfo();
            // When the response is null, a null version goes to the comparer and the direct
            // version check below is skipped.
            using (var request = new ServerRequestService(new ServerInfoRequest(_attachedServerUrl)))
            {
                ServerInfoEx response = (ServerInfoEx) request.GetResponse();
                string serverProtocolVersion = response?.ConfigurationProtocolVersion;
                canAttach = new ProductTypeComparer().GetComparationResult(productTypeInfo, null, serverProtocolVersion,
                        serverProtocolVersion, Strings.Configurator.ConfigStorage.ErrorWrongProductTypes);

                // A protocol version that differs from this configurator's own stops the attach.
                // The window returns so the user can enter another address.
                if (response != null &&
                    response.ConfigurationProtocolVersion !=
                    productTypeInfo.GetConfigurationProtocolVersionNumber())
                {
                    _userInteractiveService.ShowInfo(Strings.Configurator.ConfigStorage.VersionsWrongConf);
                    Invoking.InvokeIfRequired(ShowWindow);
                    throw new MeaninglessException();
                }
            }
            stopwatch.Stop();
            ConfigProviderUtils.MergeActionLogger.LogInfo(
                $"ServerInfoRequest for {_attachedServerUrl}; time = {stopwatch.ElapsedMilliseconds} ");

            // The same pattern applies to a product type mismatch, using the comparer's own
            // message.
            if (!canAttach.ProductsAreTheSame())
            {
                _userInteractiveService.ShowInfo(canAttach.GetComparationResultMessage());
                Invoking.InvokeIfRequired(ShowWindow);
                throw new MeaninglessException();
            }

            _waitDialog.StartLongOperation(MultiServersOperationsStrings.CheckIntegrity);

            // GetAttachedCredentials is passed as a delegate, so the target's login prompt appears
            // only when the provider asks for it.
            _connectedConfigProvider.AttachSystemToCurrentSystem(_attachedServerUrl, GetAttachedCredentials,
                    _currentConfig, _waitDialog);
        }

        private void HideWindow()
        {
            // Collapsing the window and removing it from the taskbar take it out of view while the
            // operation runs; ShowWindow reverses both.
            Visibility = Visibility.Collapsed;
            ShowInTaskbar = false;
        }

        private void ShowWindow()
        {
            Visibility = Visibility.Visible;
            ShowInTaskbar = true;
        }
    }
}
