/*
 * Dialog for choosing a new host for one server and saving it through the connected
 * AdvancedConfigProvider. The constructor wires the commands, loads server history into
 * ServerInfoView and pre-fills the current host. A 100 ms timer then keeps IsCorrectServerUrl in
 * step with what the user types. On confirm, the host is saved inside a wait dialog and the
 * CommonConfig passed in is updated in place, so the caller sees the new Ip once DialogResult is
 * true.
 */
using Gardalor.Config;
using System;
using System.Linq;
using Gardalor.Util;
using System.Windows;
using System.Windows.Input;
using Gardalor;
using Gardalor.GUI;
using Gardalor.GUI.Authentication;
using Configurator.Common;
using Localization;
using System.Collections.Generic;
using System.Timers;

namespace Configurator.ConfigStorage
{
    /// <summary>
    /// Логика взаимодействия для ChangeServerIpWindow.xaml
    /// </summary>
    public partial class ChangeServerIpWindow : Window
    {
        public static readonly DependencyProperty ChangeServerHostCommandProperty =
            DependencyProperty.Register("ChangeServerHostCommand", typeof(ICommand), typeof(ChangeServerIpWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty CancelCommandProperty =
            DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(ChangeServerIpWindow), new PropertyMetadata(null));

        /// <summary>
        /// Stays false until the timer check finds a non-empty host that is neither local nor
        /// loopback.
        /// </summary>
        public static readonly DependencyProperty IsCorrectServerUrlProperty =
            DependencyProperty.Register("IsCorrectServerUrl", typeof(bool), typeof(ChangeServerIpWindow), new PropertyMetadata(false));

        private readonly AdvancedConfigProvider _connectedConfigProvider;
        private readonly Guid _serverId;
        /// <summary>
        /// Same CommonConfig instance the caller holds; ChangeServerIp edits its server entries
        /// directly.
        /// </summary>
        private readonly CommonConfig _commonConfig;

        public ICommand ChangeServerHostCommand
        {
            get { return (ICommand)GetValue(ChangeServerHostCommandProperty); }
            set { SetValue(ChangeServerHostCommandProperty, value); }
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

        /// <summary>
        /// Инициализировать окно изменения ip у сервера.
        /// </summary>
        /// <param name="serverId">Идентификатор сервера.</param>
        /// <param name="connectedConfigProvider">Подключенный провайдер конфигурации.</param>
        /// <param name="commonConfig">Общая конфигурация.</param>
        /// <param name="serverHost">Имя или IP адрес сервера</param>
        internal ChangeServerIpWindow(AdvancedConfigProvider connectedConfigProvider, Guid serverId, CommonConfig commonConfig, string serverHost, string serverUrl, AuthInfo authInfo)
        {
            _connectedConfigProvider = connectedConfigProvider;
            _serverId = serverId;
            _commonConfig = commonConfig;

            InitializeComponent();

            ChangeServerHostCommand = new RelayCommand(ChangeServerHost);

            CancelCommand = new RelayCommand(o =>
            {
                DialogResult = false;
            });

            var controller = new AuthHistoryController(new AuthHistoryPathProvider(new ClientConfigRootPathProvider().ConfigPaths));
            controller.LoadServersHistory();

            ServerInfoView.Initialize(controller, new List<string>());
            ServerInfoView.FillAdaptersListAndSetFirst(serverUrl, authInfo);

            // A local or loopback host is not pre-filled, so the user starts from an external
            // address rather than a loopback one.
            if (!string.IsNullOrEmpty(serverHost) && !serverHost.IsLocalHostOrLoopback())
                ServerInfoView.ServerUrlText = serverHost;

            // The timer field is initialized before this constructor body runs, even though it is
            // declared below it. System.Timers.Timer raises Elapsed on a pool thread, here every
            // 100 ms.
            _timerServerFinder.Interval = 100;
            _timerServerFinder.Elapsed += CheckIsCorrectServerUrl;
            _timerServerFinder.Start();

            // Without stopping it here, the timer would keep firing into a closed window.
            Closed += (s, e) =>
            {
                _timerServerFinder.Stop();
                _timerServerFinder.Dispose();
            };
        }

        /// <summary>
        /// The timer is stopped and disposed when the window closes.
        /// </summary>
        private readonly Timer _timerServerFinder = new Timer();
        public void SetServerHost(string serverHost)
        {
            ServerInfoView.ServerUrlText = serverHost;
        }

        private void ChangeServerHost(object obj)
        {
            // Only the host part is taken; the server's port is left as it is.
            var newServerHost = UrlHelper.GetHostFromUrl(ServerInfoView.ServerUrl);

            // The save runs through WaitDialogWithTryCatch with a callback that sets DialogResult
            // true, so the window closes from that callback rather than here.
            ConfiguratorStorageHelper.WaitDialogWithTryCatch(
                ChangeServerIp(newServerHost),
                () => { DialogResult = true; },
                this);
        }

        private void CheckIsCorrectServerUrl(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Marshalled to the UI thread because ServerInfoView and the dependency property may
            // only be touched there.
            GUIcommon.BeginInvokeIfRequired(() =>
            {
                try
                {
                    var newServerHost = UrlHelper.GetHostFromUrl(ServerInfoView.ServerUrl);

                    IsCorrectServerUrl = !newServerHost.IsLocalHostOrLoopback() && !string.IsNullOrEmpty(newServerHost);

                }
                catch (Exception)
                {
                    // Any exception while reading the text marks the address as invalid.
                    IsCorrectServerUrl = false;
                }
            });
        }

        /// <summary>
        /// Изменить Ip у сервера.
        /// </summary>
        /// <param name="newServerIp">Новый Ip сервера.</param>
        /// <returns>Action изменения Ip у сервера.</returns>
        private WaitDialogAction ChangeServerIp(string newServerIp)
        {
            return new WaitDialogAction((host) =>
            {
                // newServerIp was captured when the command fired, so later edits in the field do
                // not affect this save.
                _connectedConfigProvider.SaveServerIp(_serverId, newServerIp, _commonConfig, new WaitDialogWithoutAction());

                // Mirrors the saved change into the caller's config so it shows the new Ip without
                // reloading. Every entry with that Id is updated.
                foreach (var server in _commonConfig.Servers.Where(secServer => secServer.Id == _serverId))
                {
                    server.Ip = newServerIp;
                }

                return null;
            });
        }
    }
}
