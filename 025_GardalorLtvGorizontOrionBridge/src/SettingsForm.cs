using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GUISDK.Controls;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>
    /// The bridge's settings window: the video server and its login, Orion's address, how the live windows show, and
    /// each camera of the configuration with its Orion number (empty: none). Saving a camera's new number tells the
    /// sync thread (OnConnectorIsChanged); a new server, login or Orion address starts the sync thread again.
    /// </summary>
    public class SettingsForm : McStyledWindow
    {
        private readonly TextBox _serverIp = new TextBox();
        private readonly TextBox _serverPort = new TextBox();
        private readonly TextBox _userName = new TextBox();
        private readonly PasswordBox _password = new PasswordBox();
        private readonly TextBox _orionUrl = new TextBox();
        private readonly TextBox _ownIp = new TextBox();
        private readonly CheckBox _orionOnNetwork = new CheckBox { Content = "Orion on another machine" };
        private readonly ComboBox _showType = new ComboBox { ItemsSource = Enum.GetValues(typeof(MonitorsShowType)) };
        private readonly ComboBox _location = new ComboBox { ItemsSource = Enum.GetValues(typeof(MonitorsLocationSetting)) };
        private readonly StackPanel _cameras = new StackPanel();
        private readonly Dictionary<Guid, TextBox> _numbers = new Dictionary<Guid, TextBox>();

        public SettingsForm()
        {
            Title = "Orion bridge";
            Width = 460;
            SizeToContent = SizeToContent.Height;
            var panel = new StackPanel { Margin = new Thickness(8) };
            Row(panel, "Server address", _serverIp);
            Row(panel, "Server port", _serverPort);
            Row(panel, "User", _userName);
            Row(panel, "Password", _password);
            Row(panel, "Orion address (host:port)", _orionUrl);
            Row(panel, "Own address for Orion", _ownIp);
            panel.Children.Add(_orionOnNetwork);
            Row(panel, "Show cameras", _showType);
            Row(panel, "Place windows", _location);
            panel.Children.Add(new ScrollViewer { Content = _cameras, MaxHeight = 300 });
            var save = new Button { Content = "Save", MinWidth = 90, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            save.Click += (s, e) => Save();
            panel.Children.Add(save);
            Content = panel;
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
            };
            Fill();
        }

        public static SettingsForm Instance { get; set; }

        /// <summary>The sync thread has the configuration: the cameras are shown again.</summary>
        public void OnConfigurationReceived()
        {
            Dispatcher.BeginInvoke(new Action(Fill));
        }

        private void Fill()
        {
            var settings = Settings.Instance;
            _serverIp.Text = settings.ServerIP;
            _serverPort.Text = settings.ServerPort;
            _userName.Text = settings.UserName;
            _orionUrl.Text = settings.OrionServerUrl;
            _ownIp.Text = settings.IpAddress;
            _orionOnNetwork.IsChecked = settings.OrionConnectLocal;
            _showType.SelectedItem = settings.MonitorsShowType;
            _location.SelectedItem = settings.MonitorsLocationSetting;
            _cameras.Children.Clear();
            _numbers.Clear();
            var config = Loader.ClientCmnConfig;
            lock (settings.LtvGorizontIds)
            {
                for (int i = 0; i < settings.LtvGorizontIds.Count; i++)
                {
                    Guid id = settings.LtvGorizontIds[i];
                    var channel = config == null ? null : config.ChannelsConfig.GetChannel(id);
                    var number = new TextBox { Text = settings.OrionIds[i] == -1 ? string.Empty : settings.OrionIds[i].ToString() };
                    _numbers[id] = number;
                    Row(_cameras, channel == null ? id.ToString() : channel.Name, number);
                }
            }
        }

        private void Save()
        {
            var settings = Settings.Instance;
            bool restart = settings.ServerIP != _serverIp.Text || settings.ServerPort != _serverPort.Text || settings.UserName != _userName.Text
                           || _password.Password.Length > 0 || settings.OrionServerUrl != _orionUrl.Text;
            settings.ServerIP = _serverIp.Text;
            settings.ServerPort = _serverPort.Text;
            settings.UserName = _userName.Text;
            if (_password.Password.Length > 0)
                settings.UserPasswordHash = MD5Helper.MD5HashWithCheckEmpty(_password.Password);
            settings.OrionServerUrl = _orionUrl.Text;
            settings.IpAddress = _ownIp.Text;
            settings.OrionConnectLocal = _orionOnNetwork.IsChecked == true;
            settings.MonitorsShowType = (MonitorsShowType)_showType.SelectedItem;
            settings.MonitorsLocationSetting = (MonitorsLocationSetting)_location.SelectedItem;
            foreach (var pair in _numbers)
            {
                int number;
                if (!int.TryParse(pair.Value.Text, out number))
                    number = -1;
                int index;
                int old;
                lock (settings.LtvGorizontIds)
                {
                    index = settings.LtvGorizontIds.IndexOf(pair.Key);
                    if (index == -1)
                        continue;
                    old = settings.OrionIds[index];
                }
                if (old == number)
                    continue;
                if (!restart)
                    SyncThread.Instance.OnConnectorIsChanged(pair.Key, pair.Key, old, number);
                lock (settings.LtvGorizontIds)
                    settings.OrionIds[index] = number;
            }
            settings.SaveSettings();
            if (restart)
                SyncThread.Instance.Restart();
            Hide();
        }

        private static void Row(Panel panel, string label, UIElement input)
        {
            var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            var labelBlock = new TextBlock { Text = label, Width = 180 };
            DockPanel.SetDock(labelBlock, Dock.Left);
            row.Children.Add(labelBlock);
            row.Children.Add(input);
            panel.Children.Add(row);
        }
    }
}
