using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;
using GUISDK.Controls;

namespace Gardalor.GUI.Authentication
{
    /// <summary>
    /// The login window of a client: server (address and port, from the login history), user and password. OK gives
    /// Credentials with the password as its MD5 hash (a remembered hash when the password box is left as it was filled).
    /// </summary>
    public class ConnectToServerView : McStyledWindow
    {
        private readonly AuthHistoryController _authHistoryController;
        private readonly AdditionalParameters _parameters;
        private readonly ComboBox _server = new ComboBox { IsEditable = true, MinWidth = 220, Margin = new Thickness(4) };
        private readonly TextBox _port = new TextBox { MinWidth = 60, Margin = new Thickness(4) };
        private readonly TextBox _user = new TextBox { MinWidth = 220, Margin = new Thickness(4) };
        private readonly PasswordBox _password = new PasswordBox { MinWidth = 220, Margin = new Thickness(4) };
        private readonly CheckBox _remember = new CheckBox { Margin = new Thickness(4), Content = "Remember password" };
        private string _rememberedHash;

        public ConnectToServerView(AuthHistoryController authHistoryController, AdditionalParameters parameters)
        {
            _authHistoryController = authHistoryController;
            _parameters = parameters ?? new AdditionalParameters();
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _remember.Visibility = _parameters.CanRememberPassword ? Visibility.Visible : Visibility.Collapsed;
            foreach (var server in authHistoryController.GetServers())
                _server.Items.Add(server);

            var grid = new Grid { Margin = new Thickness(8) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, "Server", _server);
            AddRow(grid, "Port", _port);
            AddRow(grid, "User", _user);
            AddRow(grid, "Password", _password);
            AddRow(grid, string.Empty, _remember);
            var ok = new Button { Content = "OK", MinWidth = 80, IsDefault = true, Margin = new Thickness(4) };
            ok.Click += (s, e) => { if (ReadCredentials()) DialogResult = true; };
            var cancel = new Button { Content = "Cancel", MinWidth = 80, IsCancel = true, Margin = new Thickness(4) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            AddRow(grid, string.Empty, buttons);
            Content = grid;
            _password.PasswordChanged += (s, e) => _rememberedHash = null;
            _server.LostFocus += (s, e) => FillFromHistory();
        }

        /// <summary>The login that OK accepted.</summary>
        public Credentials Credentials { get; private set; }

        public bool IsServerEditable
        {
            get { return _server.IsEnabled; }
            set { _server.IsEnabled = value; _port.IsEnabled = value; }
        }

        /// <summary>Fills the window with the login; with loadLastPass the remembered password of that login is taken.</summary>
        public void SetCredentialsAndLoadLastPass(Credentials credentials, bool loadLastPass)
        {
            _server.Text = credentials.ServerIp ?? string.Empty;
            _port.Text = credentials.ServerPort.ToString();
            _user.Text = credentials.AuthInfo == null ? string.Empty : credentials.AuthInfo.UserName;
            _password.Password = string.Empty;
            _rememberedHash = null;
            if (loadLastPass)
                LoadRememberedPassword();
        }

        /// <summary>Puts the accepted login first in the login history.</summary>
        public void SaveLastConnectionData()
        {
            if (Credentials != null)
                _authHistoryController.Remember(Credentials, _remember.IsChecked == true);
        }

        private void FillFromHistory()
        {
            var text = _server.Text ?? string.Empty;
            int colon = text.LastIndexOf(':');
            int port;
            if (colon > 0 && int.TryParse(text.Substring(colon + 1), out port))
            {
                _server.Text = text.Substring(0, colon);
                _port.Text = port.ToString();
            }
            if (string.IsNullOrEmpty(_user.Text))
            {
                var item = _authHistoryController.Find(_server.Text, ParsePort(), null);
                if (item != null)
                    _user.Text = item.UserName;
            }
            LoadRememberedPassword();
        }

        private void LoadRememberedPassword()
        {
            var hash = _authHistoryController.GetPasswordHash(_authHistoryController.Find(_server.Text, ParsePort(), _user.Text));
            if (hash == null)
                return;
            _password.Password = "********";
            _rememberedHash = hash;
            _remember.IsChecked = true;
        }

        private int ParsePort()
        {
            int port;
            return int.TryParse(_port.Text, out port) && port > 0 && port < 65536 ? port : Credentials.DefaultPort;
        }

        private bool ReadCredentials()
        {
            if (string.IsNullOrWhiteSpace(_server.Text) || string.IsNullOrWhiteSpace(_user.Text))
                return false;
            var hash = _rememberedHash ?? MD5Helper.MD5HashWithCheckEmpty(_password.Password);
            Credentials = new Credentials(_server.Text.Trim(), ParsePort(), AuthInfo.CreateFromStrings(_user.Text.Trim(), hash));
            return true;
        }

        private static void AddRow(Grid grid, string label, UIElement element)
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var text = new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4) };
            Grid.SetRow(text, row);
            grid.Children.Add(text);
            Grid.SetRow(element, row);
            Grid.SetColumn(element, 1);
            grid.Children.Add(element);
        }
    }

    /// <summary>
    /// The address of a server, typed or taken from the login history or from the network adapters of a server
    /// (FillAdaptersListAsync): ServerUrl is http://host:port/.
    /// </summary>
    public class ServerInfoView : UserControl
    {
        private readonly ComboBox _address = new ComboBox { IsEditable = true, MinWidth = 220 };

        public ServerInfoView()
        {
            Content = _address;
        }

        public void Initialize(AuthHistoryController authHistoryController, List<string> servers)
        {
            _address.Items.Clear();
            foreach (var server in servers.Concat(authHistoryController.GetServers()).Distinct())
                _address.Items.Add(server);
        }

        /// <summary>Selects the first address of the list.</summary>
        public void SetFirstAutoSearchElem()
        {
            if (_address.Items.Count > 0)
                _address.SelectedIndex = 0;
        }

        /// <summary>Lists the addresses of the server's network adapters (with the server's port).</summary>
        public async void FillAdaptersListAsync(string serverUrl, AuthInfo authInfo)
        {
            await FillAdaptersAsync(serverUrl, authInfo);
        }

        public async void FillAdaptersListAndSetFirst(string serverUrl, AuthInfo authInfo)
        {
            await FillAdaptersAsync(serverUrl, authInfo);
            SetFirstAutoSearchElem();
        }

        public string ServerUrlText
        {
            get { return _address.Text; }
            set { _address.Text = value; }
        }

        public string ServerHost
        {
            get { return UrlHelper.GetHostFromUrl(ServerUrl); }
        }

        public string ServerUrl
        {
            get
            {
                var text = (_address.Text ?? string.Empty).Trim();
                if (!text.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    text = "http://" + text;
                return UrlHelper.GetHostFromUrl(text).BuildServerUrl(UrlHelper.GetPortFromUrl(text, Credentials.DefaultPort));
            }
        }

        private async Task FillAdaptersAsync(string serverUrl, AuthInfo authInfo)
        {
            int port = UrlHelper.GetPortFromUrl(serverUrl, Credentials.DefaultPort);
            List<NetworkAdapterInfo> adapters;
            try
            {
                adapters = await Task.Run(() => (List<NetworkAdapterInfo>)ServerRequestSender.Send(new GetNetworkAdaptersRequest(serverUrl, authInfo)));
            }
            catch (Exception e)
            {
                Logger.LogException(e, "The network adapters of " + serverUrl + " could not be got");
                return;
            }
            if (adapters == null)
                return;
            foreach (var address in adapters.Where(a => a.IpAddresses != null).SelectMany(a => a.IpAddresses))
            {
                var item = (address.Contains(":") ? "[" + address + "]" : address) + ":" + port;
                if (!_address.Items.Contains(item))
                    _address.Items.Add(item);
            }
        }
    }
}
